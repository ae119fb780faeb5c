/*
 * Drives a touch-controlled skateboard. Each FixedUpdate it moves the camera rig with the board
 * and reads touches, with the left mouse button standing in for finger 0. It projects those
 * touches onto a tilted plane through the board and turns the resulting foot points into rotation,
 * sideways strafing and jumps, which it hands to a swappable BaseSkatePhysics component. Update
 * checks whether the rider should die and fires a dash once energy is full. Velocity and alive
 * state live in a BaseStats component that Start adds, so Start must run before these properties
 * are read.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SkateScript : MonoBehaviour {
    /// <summary>
    /// Screen y counts up from the bottom, so touches in the top 15% are ignored. For example, on a
    /// 1920 px tall screen any touch with y above 1632 is skipped.
    /// </summary>
    private const float validTouchScreenHeightPercent = 0.85f;
    public Transform leg1;
    public Transform leg2;

    public GameObject shoes1;
    public GameObject shoes2;
    public GameObject shoesContainer;

    public Transform[] sliders;
    /// <summary>
    /// Two finger lifts whose gap falls within [minTimeForJump, maxTimeForJump] seconds trigger a
    /// jump.
    /// </summary>
    public float maxTimeForJump = 0.5f;
    public float minTimeForJump = 0;

    /// <summary>
    /// When true, holding the left mouse button counts as one extra touch with id 0. Pressing Space
    /// turns it back on.
    /// </summary>
    public bool SIMULATE_MOUSE = true;

    public GameObject parentSkate;
    public GameObject skateContainer;

    public BaseStats Stats { get; set; }

    public Vector3 velocity
    {
        get { return Stats.stats.velocity; }
        set { Stats.stats.velocity = value; }
    }
    public bool isAlive
    {
        get { return Stats.stats.isAlive; }
        set { Stats.stats.isAlive = value; }
    }

    public Transform[] legs;
    public Animator camAnimator;

    public Transform cam;
    public Vector3 camOffset;
    /// <summary>
    /// Collects strafe offsets. moveCam adds it to the camera while strafeSkate moves the board by
    /// the opposite amount, so strafing slides the board without moving the camera.
    /// </summary>
    public Vector3 dopCamOffset;
    public Vector3 maxDopCamOffset;

    public Vector3 MassPointVect;

    public GameObject touchPref;
    /// <summary>
    /// Time of the last finger lift that did not itself trigger a jump.
    /// </summary>
    private float timeFirstFinger;

    public Transform Skate;
    private Vector3 direction;

    /// <summary>
    /// Maps finger id (0 for the mouse) to its marker instance. A marker whose id is absent from
    /// the current input is treated as lifted.
    /// </summary>
    private Dictionary<int, GameObject> touchObjects;
    public FixedJoint HumanBodyJoint;
    public GameObject skateModel;
    public Animation skateModelJumpAnim;

    /// <summary>
    /// Parent of the touch markers. moveCam keeps it at the board's position with only the board's
    /// yaw.
    /// </summary>
    GameObject touchesPlane;

    private Vector3 prevDirection;
    private Vector3 prevTouch1;
    private Vector3 prevTouch2;
    public BaseSkatePhysics skatePhysics;
    private bool wasTwoTouches;

    private Vector3 twoTouchesLeg1; // вектор // шага с двумя касаниями
    private Vector3 twoTouchesLeg2; // вектор // шага с двумя касаниями
    private int twoTouchesLeg1TouchId;
    private int twoTouchesLeg2TouchId;

    private int twoTouchesTouch1LegNum;
    private int twoTouchesTouch2LegNum;

    private float twoTouchesModifyer;

    private Vector3 twoTouchMid;

    /// <summary>
    /// When false, every touch counts as a hit and the PlaceForLeg tag check is skipped.
    /// </summary>
    private bool shouldCheckPlaceForLeg;

    public GameObject CoinUpParticlePrefab;

    private static Vector3 oldCamOffset;

    private void Start() {
        Stats = gameObject.AddComponent<BaseStats>();
        dopCamOffset = Vector3.zero;
        Skate = transform;
        // The parent of the MainCamera-tagged object is used, so moving cam moves the whole camera
        // rig.
        cam = GameObject.FindGameObjectWithTag("MainCamera").transform.parent;

        camAnimator = cam.GetComponentInChildren<Animator>();
        touchesPlane = new GameObject();


        Debug.Log(Skate.GetComponent<Rigidbody>().centerOfMass);
        // MassPointVect replaces the rigidbody's computed center of mass, in the rigidbody's local
        // space.
        Skate.GetComponent<Rigidbody>().centerOfMass = MassPointVect;

        touchObjects = new Dictionary<int, GameObject>();
        // Puts the timer more than maxTimeForJump in the past, so the first lift falls outside the
        // window and cannot jump.
        timeFirstFinger = -(maxTimeForJump + 1);
        prevDirection = Vector3.zero;
        initSkatePhysics();
    }

    void Cam2() {
        Debug.Log("width:" + Screen.width);
        float goDiagInch = 3.276018f;
        float goDiagPx = Screen.width / GetDPI() / goDiagInch;
        float defFrustumHeight = 2.0f * camOffset.magnitude * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float defFrustumWidth = defFrustumHeight * Camera.main.aspect;
        Debug.Log("currFrustumWidth:" + defFrustumWidth / (Screen.width / GetDPI()));
        defFrustumWidth /= goDiagPx;
        float frustumHeight = defFrustumWidth / Camera.main.aspect;

        float d = frustumHeight * 0.5f / Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
    }

    static float GetDPI() {
        // Falls back to 128 when the platform reports a DPI of 0.
        return Screen.dpi == 0 ? 128 : Screen.dpi;
    }

    void initSkatePhysics() {
        // Starts the board at 30 units forward and wires a CustomSkatePhysics component to this
        // board and model. setPhysicsState can later replace that component.
        velocity = Vector3.forward * 30;
        skatePhysics = Skate.gameObject.AddComponent<CustomSkatePhysics>();
        skatePhysics.Skate = Skate;
        skatePhysics.skateModel = skateModel;
    }

    void Update() {
        moveCam();
        checkBodyAlive();
        checkActiveSkateAbility();
    }

    protected void checkActiveSkateAbility() {
        // Energy is reset to 0 inside abilityActive, so the dash fires once per full bar rather
        // than every frame.
        if (Stats.stats.energy >= Stats.stats.maxEnergy) {
            abilityActive();
        }
    }

    protected void abilityActive() {
        Debug.Log("ABILITY!!!!");
        EffectsController.ApplyEffect(EffectFabric.SkateDashEffect);
        Stats.stats.energy = 0;
    }

    void checkBodyAlive() {
        // A destroyed joint compares equal to null in Unity, so losing the body joint kills the
        // rider once.
        if (isAlive && !HumanBodyJoint) {
            Die();
        }
    }

    void moveCam() {
        // Called from both Update and FixedUpdate. It stops following the board after death.
        if (cam && isAlive) {
            cam.position = Skate.position + camOffset + dopCamOffset;
            touchesPlane.transform.position = Skate.position;
            touchesPlane.transform.rotation = Quaternion.Euler(0, Skate.rotation.eulerAngles.y, 0);
        }
    }

    Vector3 getPosForTouchNum(int touchNum) {
        Ray ray;
        // The mouse is used only when there are no touches. Otherwise touchNum must be below
        // Input.touchCount, or GetTouch throws.
        if(Input.touchCount == 0 && Input.GetMouseButton(0)) {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        } else {
            Touch touch = Input.GetTouch(touchNum);
            ray = Camera.main.ScreenPointToRay(touch.position);
        }
        return castRayToPlane(ray);
    }

    Vector3 rayTo(Vector3 position) {
        return rayTo(position, Skate.position);
    }
    Vector3 rayTo(Vector3 position, Vector3 center) {
        Ray ray = new Ray(cam.position, position - cam.position);
        return castRayToPlane(ray, center);
    }

    Vector3 castRayToPlane(Ray ray) {
        return castRayToPlane(ray, Skate.position);
    }
    Vector3 castRayToPlane(Ray ray, Vector3 center) {
        bool isHited;
        RaycastHit hit;
        return castRayToPlane(ray, out isHited, out hit, center);
    }

    /// <summary>
    /// The physics raycast only fills isHited and hit. The returned point comes from a plane
    /// through center whose normal is up tilted -15° about x. If the ray misses that plane,
    /// Plane.Raycast leaves dist at zero or negative, so the result is the ray origin or a point
    /// behind it.
    /// </summary>
    Vector3 castRayToPlane(Ray ray, out bool isHited, out RaycastHit hit, Vector3 center) {
        isHited = Physics.Raycast(ray, out hit);
        Quaternion raySourceRotation = Quaternion.Euler(-15, 0, 0);
        Vector3 planeNormal = raySourceRotation * Vector3.up;
        Plane plane = new Plane(planeNormal, center);
        float dist;
        plane.Raycast(ray, out dist);
        return ray.GetPoint(dist);
    }

    void inputControl() {
        if (!isAlive) {
            return;
        }

        // Builds the set of ids present this step, and lifted fingers are detected by comparing
        // markers against it.
        HashSet<int> fingerIds = new HashSet<int>();

        foreach(Touch touch in Input.touches) {
            fingerIds.Add(touch.fingerId);
        }

        int touchCount = Input.touchCount;

        bool useMousePos = false;

        if(Input.GetKey(KeyCode.Space)) {
            SIMULATE_MOUSE = true;
        }

        // The mouse adds one to touchCount. From then on the loop below takes the mouse ray for
        // every index.
        if(Input.GetMouseButton(0) && SIMULATE_MOUSE) {
            useMousePos = true;
            touchCount++;
        }
        if(!SIMULATE_MOUSE) {
            useMousePos = false;
        }

        if(useMousePos) {
            fingerIds.Add(0);
        }

        if(Input.GetKeyDown(KeyCode.Space)) {
            skatePhysics.Jump();
        }

        bool touchOffed = false;

        // The markers are copied to a list first, because removing dictionary entries while
        // enumerating the dictionary would throw.
        List<GameObject> touches = new List<GameObject>(touchObjects.Values);
        for(int i = 0; i < touches.Count; i++) {
            var touch = touches[i];
            TouchObj ct = touch.GetComponent<TouchObj>();

            if(!fingerIds.Contains(ct.touchId)) {
                touchObjects.Remove(ct.touchId);

                // Example with max 0.5 and min 0: a lift at t=10 sets the timer to 10, and a
                // second lift at t=10.3 gives an elapsed 0.3, which is inside the window, so the
                // board jumps.
                if(maxTimeForJump >= Time.time - timeFirstFinger && minTimeForJump <= Time.time - timeFirstFinger) {
                    skatePhysics.Jump();
                    // Setting the timer to -(maxTimeForJump + 1) puts the elapsed time past the
                    // window for every later lift, so a third quick lift cannot chain another jump
                    // at once.
                    timeFirstFinger = -(maxTimeForJump + 1);
                } else {
                    timeFirstFinger = Time.time;
                }

                Destroy(touch);
                touchOffed = true;
            }
        }
        // Once any finger lifts while others remain, every marker is cleared. The remaining
        // fingers then get fresh markers in the loop below because their ids are missing.
        if(touchObjects.Count > 0 && touchOffed) {
            for(int i = 0; i < touches.Count; i++) {
                var touch = touches[i];
                TouchObj ct = touch.GetComponent<TouchObj>();
                touchObjects.Remove(ct.touchId);
                Destroy(touch);
            }
        }

        if(touchCount == 0) {
            wasTwoTouches = false;
        }

        for(int i = 0; i < touchCount; i++) {
            Touch touch;
            Ray ray;
            if(!useMousePos) {
                touch = Input.GetTouch(i);
                ray = Camera.main.ScreenPointToRay(touch.position);
                if(!isValidTouchZone(touch.position)) continue;
            } else {
                touch = new Touch();
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if(!isValidTouchZone(Input.mousePosition)) continue;
            }

            bool isHited;
            RaycastHit hit;
            Vector3 posToGo = castRayToPlane(ray, out isHited, out hit, Skate.position);
            if(!shouldCheckPlaceForLeg) {
                isHited = true;
            }

            // A marker is created for a touch that has just begun, for a finger that has no marker
            // yet, or for a mouse press in this frame.
            if(!useMousePos && touch.phase == TouchPhase.Began || !useMousePos && !touchObjects.ContainsKey(touch.fingerId) ||
                Input.GetMouseButtonDown(0)) {
                if(isHited) {
                    if(!shouldCheckPlaceForLeg || hit.collider.tag == "PlaceForLeg") {
                        if(!touchObjects.ContainsKey(touch.fingerId)) {
                            GameObject val = Instantiate(touchPref);
                            TouchObj touchObj = val.GetComponent<TouchObj>();
                            val.transform.rotation = Quaternion.identity;
                            val.transform.parent = touchesPlane.transform;
                            val.transform.position = posToGo;

                            touchObj.touchModel.transform.localRotation = skateModel.transform.rotation;
                            touchObj.touchModel.transform.parent = skateModel.transform;
                            touchObj.touchModel.transform.position = hit.point;

                            if(!useMousePos) {
                                touchObj.touchId = touch.fingerId;
                            } else {
                                touchObj.touchId = 0;
                            }
                            touchObjects.Add(touchObj.touchId, val);
                            // Only the first two input indices seed prevTouch1 and prevTouch2.
                            if(i == 0) {
                                prevTouch1 = posToGo;
                            }
                            if(i == 1) {
                                prevTouch2 = posToGo;
                            }
                        }
                    }
                }
            }

            // Marker models follow their finger's hit point only while the physics state does not
            // report the touches as fixed.
            if(!skatePhysics.isTouchesFixed()) {
                if(isHited) {
                    if(!shouldCheckPlaceForLeg || hit.collider.tag == "PlaceForLeg") {
                        if(touchObjects.ContainsKey(touch.fingerId)) {
                            GameObject val;
                            touchObjects.TryGetValue(touch.fingerId, out val);
                            TouchObj touchObj = val.GetComponent<TouchObj>();

                            touchObj.touchModel.position = hit.point;
                        }
                    }
                }
            }
        }

        Vector3 aLeg = leg1.position;
        Vector3 bLeg = leg2.position;
        Vector3 aTouch = aLeg;
        Vector3 bTouch = bLeg;
        int fingerId = 0;

        // With one marker, bTouch becomes the leg on the opposite side of the board from the
        // finger along the leg1→leg2 axis.
        if(touchObjects.Count >= 1) {
            aTouch = getPosForTouchNum(0);
            if(Input.touchCount != 0) {
                Touch touch = Input.GetTouch(0);
                fingerId = touch.fingerId;
            }
            GameObject val;
            if(touchObjects.TryGetValue(fingerId, out val)) {
                // The inner call picks the leg opposite the touch, and the outer call picks the
                // leg opposite that one, so the result is the leg on the touch's side, projected
                // onto the plane.
                prevTouch1 = rayTo(getBackLegPos(getBackLegPos(aTouch, Skate.position), Skate.position));
            }

            bTouch = getBackLegPos(aTouch, Skate.position);
            prevTouch2 = getBackLegPos(aTouch, Skate.position);
        }

        if(touchObjects.Count >= 2) {
            bTouch = getPosForTouchNum(1);
            Touch touch = Input.GetTouch(1);
            GameObject val;
            if(touchObjects.TryGetValue(touch.fingerId, out val)) {
                prevTouch2 = rayTo(val.transform.position);
            }

            // Each touch is paired with the leg lying across from the other touch.
            // prevTouch2→prevTouch1 is then the current foot direction that the rotation below
            // compares against.
            prevTouch1 = getBackLegPos(bTouch, aTouch);
            prevTouch2 = getBackLegPos(aTouch, bTouch);
            wasTwoTouches = true;

            twoTouchMid = (bTouch - aTouch) / 2;
            // The two-finger stance is stored relative to the board so it can be rebuilt later
            // from a single finger.
            twoTouchesLeg1 = aTouch - Skate.position;
            twoTouchesLeg2 = bTouch - Skate.position;

            twoTouchesLeg1TouchId = fingerId;
            twoTouchesLeg2TouchId = touch.fingerId;

            twoTouchesTouch1LegNum = getLegNum(aTouch, Skate.position);
            twoTouchesTouch2LegNum = getLegNum(bTouch, Skate.position);

            twoTouchesModifyer = Vector3.Dot(bTouch - aTouch, prevTouch2 - prevTouch1);
        }

        if(touchObjects.Count > 0) {
            Vector3 touchDirection = bTouch - aTouch;
            // Restores the missing second foot from the last two-finger stance when one finger
            // remains.
            if(wasTwoTouches && touchObjects.Count == 1) {
                if(fingerId == twoTouchesLeg1TouchId) {
                    bTouch = twoTouchesLeg2 + Skate.position;
                } else {
                    bTouch = twoTouchesLeg1 + Skate.position;
                }
                prevTouch1 = getBackLegPos(bTouch, aTouch);
                prevTouch2 = getBackLegPos(aTouch, bTouch);
                touchDirection = bTouch - aTouch;
            }

            // Both vectors are flattened to y=0 so the board only turns about the vertical axis.
            // Slerp covers deltaTime×12 of the turn per step: with a 0.02 s step that is 0.24 of
            // the remaining angle.
            prevDirection = prevTouch2 - prevTouch1;
            prevDirection.y = 0;
            touchDirection.y = 0;
            Quaternion newQuaternion = Quaternion.FromToRotation(prevDirection, touchDirection);
            skatePhysics.Rotate(Quaternion.Slerp(Skate.GetComponent<Rigidbody>().rotation, Skate.GetComponent<Rigidbody>().rotation * newQuaternion, Time.deltaTime * 12));
        } else {
            prevDirection = Vector3.zero;
        }

        if(touchObjects.Count == 0) {
            showShoes(false, false);
        } else if(touchObjects.Count == 1) {
            // Both branches show both shoes whenever a finger is down.
            if(getLegNum(aTouch, Skate.position) == 1) {
                showShoes(true, true);
            } else {
                showShoes(true, true);
            }
        } else {
            showShoes(true, true);
        }

        // Strafing needs two markers.
        if(touchObjects.Count >= 2) {
            strafeSkate(aTouch, bTouch, prevTouch1, prevTouch2);
        }
    }

    void showShoes(bool showLeg1, bool showLeg2) {
        shoes1.SetActive(showLeg1);
        shoes2.SetActive(showLeg2);
    }

    bool isValidTouchZone(Vector2 touchPos) {
        if(touchPos.y > Screen.height * validTouchScreenHeightPercent) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Uses the sign of the projection onto the leg1→leg2 axis. A positive projection gives 2, and
    /// zero or negative gives 1.
    /// </summary>
    int getLegNum(Vector3 prevTouch, Vector3 from) {
        if(Vector3.Dot(leg2.position - leg1.position, prevTouch - from) > 0) {
            return 2;
        }
        return 1;
    }

    /// <summary>
    /// Returns the leg on the side opposite prevTouch relative to from, using the same axis test as
    /// getLegNum.
    /// </summary>
    Vector3 getBackLegPos(Vector3 prevTouch, Vector3 from) {
        if(Vector3.Dot(leg2.position - leg1.position, prevTouch - from) > 0) {
            return leg1.position;
        }
        return leg2.position;
    }

    void strafeSkate(Vector3 from1, Vector3 from2, Vector3 touch1, Vector3 touch2) {
        Vector3 translate;
        // Uses the leg/touch pair whose leg point has the smaller z.
        if(touch1.z < touch2.z) {
            translate = touch1 - from1;
        } else {
            translate = touch2 - from2;
        }
        // Only the x offset between leg and finger is kept. Slerp from zero scales it by
        // deltaTime×strafeSpeed, which Slerp clamps to at most 1. Example: leg x=0 and finger x=2
        // give translate x=-2, and the board moves +2×t toward the finger.
        translate.y = 0;
        translate.z = 0;
        translate = Vector3.Slerp(Vector3.zero, translate, Time.deltaTime * Stats.stats.strafeSpeed);
        dopCamOffset += translate;
        Skate.position -= translate;
    }

    public void FixedUpdate() {
        moveCam();
        // Input is read in the fixed step because it drives rigidbody rotation through
        // skatePhysics. The model's local rotation is reset after every step.
        inputControl();
        skateModel.transform.localRotation = Quaternion.identity;
    }

    void OnCollisionEnter(Collision collision) {
        // Contacts with Ground-tagged colliders set or clear the grounded flag on whichever
        // physics component is current.
        if(collision.collider.tag == "Ground") {
            skatePhysics.isGrounded = true;
        }
    }
    void OnCollisionExit(Collision collision) {
        if(collision.collider.tag == "Ground") {
            skatePhysics.isGrounded = false;
        }
    }
    void OnCollisionStay(Collision collision) {
        if(collision.collider.tag == "Ground") {
            skatePhysics.isGrounded = true;
        }
    }

    /// <summary>
    /// physicsState must be a type name that Type.GetType can resolve to a BaseSkatePhysics
    /// subclass. The new component is added and wired before the old one is passed to Destroy,
    /// which Unity defers to the end of the frame.
    /// </summary>
    public BaseSkatePhysics setPhysicsState(string physicsState) {
        var prevState = skatePhysics;
        skatePhysics = (BaseSkatePhysics)Skate.gameObject.AddComponent(Type.GetType(physicsState));
        skatePhysics.Skate = Skate;
        skatePhysics.skateModel = skateModel;
        Destroy(prevState);
        return skatePhysics;
    }

    public void ShakeCam() {
        camAnimator.SetTrigger("jumpTrigger");
    }

    public void SetIdleAnim() {
        shoesContainer.GetComponent<Animation>().Play("shoesIdle");
        skateModel.GetComponent<Animation>().Play("idle");
    }

    /// <summary>
    /// Setting isAlive to false stops camera following and input handling, and checkBodyAlive will
    /// not call this again.
    /// </summary>
    public void Die() {
        if(isAlive) {
            isAlive = false;
        }
    }

    public void PlaySkateCoinAnimation(Vector3 pos) {
        // Takes an instance from the CFX pool. It is placed at the board's x with the given y and
        // z, then parented to the board so it travels with it.
        var go = CFX_SpawnSystem.GetNextObject(CoinUpParticlePrefab, true);
        go.transform.position = pos;
        go.transform.position = new Vector3(transform.position.x, pos.y, pos.z);
        go.transform.parent = transform;
    }
}
