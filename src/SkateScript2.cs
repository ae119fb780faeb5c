/*
 * Drives a physics board carrying a rider. Touches on leg spots place markers on the board model.
 * The farthest marker steers the board's yaw, and dragging the nearest one slides the board
 * sideways under a still camera. Lifting two markers within a short gap starts a delayed jump.
 * Input, camera following, auto-acceleration and the jump delay all run from FixedUpdate, while
 * Update only follows with the camera and checks the rider's joint. Markers live in a fingerId
 * dictionary and a newest-first list, and lifts are found by comparing the dictionary with the
 * current touches rather than by touch phase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;
public class SkateScript2 : MonoBehaviour
{
    public Transform leg1;
    public Transform leg2;

    public GameObject parentSkate;
    public GameObject skateContainer;

    public Transform[] legs;
	public Transform cam;
	public float xCamOffset;
	public float yCamOffset;
	public float zCamOffset;

    /// <summary>
    /// Extra camera offset added by moveCam; x is clamped to plus or minus maxDopCamOffset.x, and z
    /// is limited only from below, at -maxDopCamOffset.z.
    /// </summary>
    public Vector3 dopCamOffset;
    public Vector3 maxDopCamOffset;

	/// <summary>
	/// Set directly as the rigidbody's centre of mass, in board-local space.
	/// </summary>
	public Vector3 MassPointVect;

	/// <summary>
	/// A gap between marker lifts from min up to max, both ends inclusive, triggers Jump.
	/// </summary>
	public float maxTimeForJump = 0.5f;
    /// <summary>
    /// Scale of the acceleration autoAccelerateSkate applies; it is multiplied by fixedDeltaTime
    /// before use.
    /// </summary>
    public float skate_autospeed = 6800f;
    /// <summary>
    /// Impulse jump2 applies upward once the jump delay ends.
    /// </summary>
    public float jumpForce = 350.0f;

    public float minTimeForJump = 0f;

	public GameObject touchPref;

    private float timeFirstFinger;

    public Transform Skate;

    Vector3 direction;
    Quaternion start;

    private bool canPressToGround = false;
    private Quaternion oldRot;

    List<GameObject> touchObjDirect;


    Dictionary<int, GameObject> touchObjects;
    private float stun;
    /// <summary>
    /// dopCamOffset.x from the previous slide, so only the change since then moves the board.
    /// </summary>
    private float lastXOffset;

    /// <summary>
    /// Joint holding the rider; once it no longer exists, checkBodyAlive calls Die.
    /// </summary>
    public FixedJoint HumanBodyJoint;
    private float factor;
    /// <summary>
    /// Jump delay countdown. Values at or below -99999 mean idle; Jump sets 0.07 and jump2 counts
    /// it down.
    /// </summary>
    float jumpTimer = -9999999f;
    private static float lastSkateSpd = 0;

    /// <summary>
    /// Logs the rigidbody's computed centre of mass before overwriting it with MassPointVect.
    /// </summary>
    void Start()
    {
        dopCamOffset = Vector3.zero;
        Skate = transform;
        Debug.Log(Skate.GetComponent<Rigidbody>().centerOfMass);

        Skate.GetComponent<Rigidbody>().centerOfMass = MassPointVect;
        touchObjects = new Dictionary<int, GameObject>();
        touchObjDirect = new List<GameObject>();
        timeFirstFinger = -(maxTimeForJump + 1);
    }

    void Update()
    {
        moveCam();
        checkBodyAlive();
    }
    public bool isAlive = true;
    public GameObject skateModel;
    public Animation skateModelJumpAnim;
    /// <summary>
    /// Runs once per frame. Unity's null test on the joint turns true after the joint is destroyed,
    /// and Die runs only on the first such frame because it clears isAlive.
    /// </summary>
    void checkBodyAlive(){
        if (isAlive)
        {
            if (!HumanBodyJoint)
            {
                Die();
            }
        }
    }
    /// <summary>
    /// Stops following after Die, leaving the camera where it was.
    /// </summary>
    private void moveCam()
    {
        if (cam && isAlive)
        {
            cam.position = new Vector3(Skate.position.x + xCamOffset + dopCamOffset.x, Skate.position.y + yCamOffset + dopCamOffset.y, Skate.position.z + zCamOffset + dopCamOffset.z);
        }
    }
    /// <summary>
    /// Runs once per physics step. It first handles lifted fingers, then walks the current touches
    /// for steering, sliding and new markers, then turns the board toward the farthest marker's
    /// target.
    /// </summary>
    private void inputControl()
    {
        if (!isAlive)
        {
            return;
        }

        int markerIndex = 0;
        Vector3 oldPos = Skate.position;
        Vector3 newPos = Skate.position;
        Vector3 endPos = Vector3.zero;
        bool isMainTouchDirectExist = false;
        Vector3 offsetForCamStab = Vector3.zero;

        Vector3 flatForward = new Vector3(Skate.forward.x, 0, Skate.forward.z);


        // Overrides the flat forward with its world-z part only: forward (0.6, 0, 0.8) becomes (0,
        // 0, 0.8), so start and turn are measured from world z.
        flatForward = Vector3.Project(Skate.forward, Vector3.forward);

        direction = Skate.position.normalized;
        start = Quaternion.FromToRotation(flatForward, direction);

        int mouseFinder = 0;
        int pointFinger = 0;

        // A finger with a marker that is missing from Input.touches counts as lifted. This does
        // not depend on seeing the Ended phase, which FixedUpdate can miss when a frame has no
        // physics step.
        HashSet<int> curTouches = new HashSet<int>();
        foreach (Touch touch in Input.touches)
        {
            curTouches.Add(touch.fingerId);
        }
        // Keys are copied to a list because removing from the dictionary inside a loop over it
        // would break the enumeration.
        List<int> oldTouches = new List<int>(touchObjects.Keys);
        foreach (int id in oldTouches)
        {
            GameObject touchObj;
            if (!curTouches.Contains(id) &&
                touchObjects.TryGetValue(id, out touchObj))
            {
                removeTouchObj(touchObj);
                touchObjects.Remove(id);
                // With min 0 and the inclusive test, two fingers lifted in the same step give a
                // gap of 0 and jump. A lift 0.3 s after the stored time also jumps, while a lift
                // after 0.6 s only stores the new time.
                if (maxTimeForJump >= (Time.time - timeFirstFinger) && minTimeForJump <= (Time.time - timeFirstFinger))
                {
                    Jump();
                    timeFirstFinger = -(maxTimeForJump + 1);
                }
                else
                {
                    timeFirstFinger = Time.time;
                }
            }
        }
        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);
            Ray ray = Camera.main.ScreenPointToRay(touch.position);
            RaycastHit hit;
            bool isRay = Physics.Raycast(ray, out hit);
            Plane plane = new Plane(Vector3.up, Skate.position);
            float enter;
            bool isClick = plane.Raycast(ray, out enter);

            Vector3 mousePoint = ray.GetPoint(enter);

            mouseFinder = 0;
            pointFinger = 0;
            // Finds the marker nearest cam (mouseFinder) and the one farthest from it
            // (pointFinger), both starting at index 0; while either current best is destroyed,
            // neither index moves.
            for (int j = 1; j < touchObjDirect.Count; j++)
            {
                GameObject tempMouseFinder = touchObjDirect[mouseFinder];
                GameObject tempPointFinger = touchObjDirect[pointFinger];
                if (tempMouseFinder && tempPointFinger)
                {
                    if ((tempMouseFinder.transform.position - cam.position).magnitude > (touchObjDirect[j].transform.position - cam.position).magnitude)
                    {
                        mouseFinder = j;
                    }
                    if ((tempPointFinger.transform.position - cam.position).magnitude < (touchObjDirect[j].transform.position - cam.position).magnitude)
                    {
                        pointFinger = j;
                    }
                }
            }

            if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
            {
                // Collisions with non-Ground objects set a 0.2 s stun, which drains once per held
                // touch per physics step.
                if (stun > 0)
                {
                    stun -= Time.deltaTime;
                }
                else
                {

                    if (touch.phase == TouchPhase.Moved)
                    {
                        Skate.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                    }
                    newPos = Skate.position;
                    if (touchObjects.ContainsKey(touch.fingerId))
                    {
                        markerIndex = touchObjDirect.IndexOf(touchObjects[touch.fingerId]);
                        GameObject touchObj = touchObjDirect[markerIndex];
                        Vector3 currentPos = Skate.transform.position;
                        Vector3 touchObjPos = touchObj.transform.position;
                        direction = new Vector3((touchObj.transform.position - Skate.position).x, 0, (touchObj.transform.position - Skate.position).z).normalized;
                        start = Quaternion.FromToRotation(flatForward, direction);
                        if (markerIndex == mouseFinder && touchObjDirect.Count > 1 && isClick)
                        {
                            // The board moved by the finger's offset from the marker, with the
                            // Lerp keeping 10*fixedDeltaTime of it (0.2 at 0.02).
                            offsetForCamStab = mousePoint - touchObjPos + currentPos;
                            newPos = offsetForCamStab;
                            oldPos = Vector3.Lerp(currentPos, newPos, Time.fixedDeltaTime * 10);

                            dopCamOffset.x -= oldPos.x - currentPos.x;
                            if (dopCamOffset.x > maxDopCamOffset.x)
                            {
                                dopCamOffset.x = maxDopCamOffset.x;
                            }
                            if (dopCamOffset.x < -maxDopCamOffset.x)
                            {
                                dopCamOffset.x = -maxDopCamOffset.x;
                            }
                            // The board shifts by minus the change in dopCamOffset.x, so board
                            // plus offset, and with it the camera, stay put in x. Example:
                            // dopCamOffset.x going from 0 to -0.2 with lastXOffset 0 adds 0.2 to
                            // the board's x. The transform is written directly, not through a
                            // force.
                            Skate.position = new Vector3(Skate.position.x + lastXOffset - dopCamOffset.x,Skate.position.y,Skate.position.z);
                            lastXOffset = dopCamOffset.x;

                            var temp = dopCamOffset.z - (oldPos.z - currentPos.z);
                            if (temp < -maxDopCamOffset.z)
                            {
                                temp = -maxDopCamOffset.z;
                            }

                            dopCamOffset.z = temp;
                        }
                        if (markerIndex == pointFinger && isRay && isClick)
                        {
                            endPos = mousePoint;
                            isMainTouchDirectExist = true;
                        }
                    }
                }
            }
            // Runs for new touches and for any finger without a marker, so a Began phase missed
            // between physics steps still gets a marker. A finger that is off every leg spot goes
            // through this branch on each step.
            if (touch.phase == TouchPhase.Began || !touchObjects.ContainsKey(touch.fingerId))
            {
                isMainTouchDirectExist = false;
                if (isRay)
                {
                    if (hit.collider.tag == "PlaceForLeg")
                    {
                        // Any touch on a leg spot sets the camera to a fixed 25 degree pitch with
                        // no yaw or roll.
                        cam.rotation = Quaternion.Euler(new Vector3(25,0,0));

                        GameObject touchObj;
                        if (!touchObjects.TryGetValue(touch.fingerId, out touchObj))
                        {
                            touchObj = Instantiate(touchPref);
                            touchObj.transform.localRotation = Skate.transform.rotation;
                            // Parented to the board model rather than to the rigidbody's
                            // transform; Skate's rotation is copied before parenting.
                            touchObj.transform.parent = skateModel.transform;
                            touchObj.transform.position = hit.point;

                            touchObjects.Add(touch.fingerId, touchObj);
                            touchObjDirect.Insert(0, touchObj);
                        }
                        //если нажали ногой в землю, быстро сняли ногу и затем сново нажали на ноге:
                        if (canPressToGround && !isGrounded)
                        {
                            canPressToGround = false;
                        }
                    }
                }
            }
        }
        // The <= lets pointFinger equal Count; that index throws inside the try and leaves
        // touchObj null, so the turn is skipped.
        if (isMainTouchDirectExist && pointFinger <= touchObjDirect.Count)
        {
            GameObject touchObj = null;
            try
            {
                touchObj = touchObjDirect[pointFinger];
            }
            catch {
                
            }
            if (touchObj)
            {
                direction = new Vector3((touchObj.transform.position - Skate.position).x, 0, (touchObj.transform.position - Skate.position).z).normalized;
                start = Quaternion.FromToRotation(flatForward, direction);
                Vector3 endDirection = new Vector3((endPos - newPos).x, 0, (endPos - newPos).z).normalized;
                Quaternion turn = Quaternion.FromToRotation(flatForward, endDirection);


                if (Skate.up.y < 0)
                {
                    turn = Quaternion.Inverse(turn);
                }
                turn *= Quaternion.Inverse(start);

                // Each step covers 10*fixedDeltaTime of the turn (0.2 at 0.02), and only the yaw
                // of the result is kept.
                turn = Quaternion.Slerp(Skate.rotation, Skate.rotation * turn, Time.fixedDeltaTime * 10);
                Quaternion rotEnd = Quaternion.Euler(Skate.rotation.eulerAngles.x, turn.eulerAngles.y, Skate.rotation.eulerAngles.z);
                Skate.GetComponent<Rigidbody>().MoveRotation(rotEnd);

            }
        }
    }
    /// <summary>
    /// Starts the delayed jump, but only while grounded: it arms jumpTimer and mixes in the jump
    /// animation, and the impulse comes later from jump2.
    /// </summary>
    public void Jump()
    {
        if (isGrounded)
        {
            jumpTimer = 0.07f;
            skateModel.GetComponent<Animation>().Play("skate_jump_animation", AnimationPlayMode.Mix);
           

            
        }
    }
    /// <summary>
    /// Called every physics step. At fixedDeltaTime 0.02 an armed 0.07 reads 0.05, 0.03, 0.01 and
    /// -0.01 over four steps, counting the step Jump ran in, and the impulse fires on the fifth,
    /// about 0.1 s later. The timer is then parked at -99999, which the &gt; -99999 test treats as
    /// idle.
    /// </summary>
    public void jump2() {
        if (jumpTimer > -99999f)
        {
            if (jumpTimer < 0)
            {

                Debug.Log("JUMP2");
                Skate.GetComponent<Rigidbody>()
                    .AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
                jumpTimer = -99999f;
            }
            else
            {
                jumpTimer -= Time.fixedDeltaTime;
            }
        }
    }
    private bool isGrounded = true;
    /// <summary>
    /// Only non-Ground hits stun steering, but every collision stops the jump animation.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Ground")
        {
            isGrounded = true;
        }
        else
        {
            stun = 0.2f;
        }
        skateModel.GetComponent<Animation>().Stop("skate_jump_animation");
    }
    /// <summary>
    /// Leaving Ground arms canPressToGround, which the next leg-spot touch in the air clears.
    /// </summary>
    void OnCollisionExit(Collision collision)
    {
        if (collision.collider.tag == "Ground")
        {
            isGrounded = false;
            canPressToGround = true;
        }
    }
    void OnCollisionStay(Collision collision)
    {
        if (collision.collider.tag == "Ground")
        {
            isGrounded = true;
        }
    }

    /// <summary>
    /// Drops and destroys the marker, then re-aims start at the new first marker; callers remove
    /// the dictionary entry.
    /// </summary>
    void removeTouchObj(GameObject touchObj)
    {
        if (touchObj)
        {
            touchObjDirect.Remove(touchObj);
            Destroy(touchObj);
            if (touchObjDirect.Count > 0)
            {
                GameObject touchObjToGo = touchObjDirect[0];
                Vector3 flatForward = new Vector3(Skate.forward.x, 0, Skate.forward.z).normalized;
                if (touchObjToGo)
                {
                    direction = new Vector3((touchObjToGo.transform.position - Skate.position).x, 0, (touchObjToGo.transform.position - Skate.position).z).normalized;
                    // Replaces the flat direction with only the world-z part of the offset to the
                    // marker.
                    direction = Vector3.Project(touchObjToGo.transform.position - Skate.position, Vector3.forward);
                    start = Quaternion.FromToRotation(flatForward, direction);
                }
            }
        }
    }
    /// <summary>
    /// A marker is removed when a ray from the main camera toward it, limited to its distance plus
    /// 1, hits another collider first. Ids are removed from the dictionary after the loop because
    /// it cannot change while enumerated.
    /// </summary>
    private void checkSkateTouch()
    {
        List<int> delIndexs = new List<int>();
        foreach (int id in touchObjects.Keys)
        {
            GameObject touch = touchObjects[id];
            Ray ray = new Ray(Camera.main.transform.position, touch.transform.position - Camera.main.transform.position);
            RaycastHit hit;
            bool isRay = Physics.Raycast(ray, out hit, (touch.transform.position - Camera.main.transform.position).magnitude + 1);

            if (isRay && hit.collider.gameObject != touch.gameObject)
            {
                delIndexs.Add(id);
                removeTouchObj(touch);
            }
        }
        foreach (int id in delIndexs)
        {
            touchObjects.Remove(id);
        }
    }
    /// <summary>
    /// Pushes the board along the camera's forward while it is grounded and at least one marker
    /// exists. The board's forward, scaled by skate_autospeed*fixedDeltaTime (136 at 6800 and
    /// 0.02), is projected on cam.forward and flipped if it points backward, so a board facing the
    /// camera still moves away from it. Acceleration mode ignores mass.
    /// </summary>
    private void autoAccelerateSkate(){
        if (touchObjDirect.Count > 0 &&isGrounded) {
            Vector3 addVect = skate_autospeed * Skate.forward * Time.fixedDeltaTime;
            addVect = Vector3.Project(addVect,cam.forward);
            if (Vector3.Dot(addVect, cam.forward) < 0) {
                addVect *= -1;
            }
            Skate.GetComponent<Rigidbody>()
                    .AddForce(addVect,ForceMode.Acceleration);
        }
    }
    /// <summary>
    /// Order within a step: the camera uses the position from before this step's slide, and input
    /// may arm the jump before jump2 counts it down in the same step.
    /// </summary>
    public void FixedUpdate()
    {
        moveCam();
        inputControl();
        autoAccelerateSkate();

        jump2();
    }

    /// <summary>
    /// Only clears isAlive; after that, camera following and input stop while Update and
    /// FixedUpdate keep running.
    /// </summary>
    public void Die()
    {
        this.isAlive = false;
    }
}
