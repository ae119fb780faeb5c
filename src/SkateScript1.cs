/*
 * Drives a physics board from touch input. A touch on a leg spot places a marker parented to the
 * board. A touch on other ground records a point, and dragging from it pushes the board. Lifting
 * two marked fingers in quick succession makes it jump. Per-finger state lives in two dictionaries
 * keyed by fingerId and a list of markers with the newest first; inputControl fills and reads
 * them, while the lift branch and removeTouchObj empty them. Among the markers, the one nearest
 * the camera shifts the camera offset while dragged, and the farthest sets the point the board
 * yaws toward. Collision callbacks keep the grounded flag, the press-down flag and a short
 * steering stun, and the input code reads all three.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;
/// <summary>
/// Steers a rigidbody board from touches and keeps the camera at a fixed offset from it. Input runs
/// in Update, once a frame, so each touch phase is seen once; the camera is moved in both Update
/// and FixedUpdate.
/// </summary>
public class SkateScript1: MonoBehaviour {

	/// <summary>
	/// Camera that moveCam places; its rotation is never changed here. inputControl also measures
	/// marker distances from it.
	/// </summary>
	public Transform cam;
	/// <summary>
	/// Base offset from the board's position to the camera; the Dop values below are added on top.
	/// </summary>
	public float xCamOffset;
	public float yCamOffset;
	public float zCamOffset;

	/// <summary>
	/// Extra camera offset built up by dragging the nearest marker. Start zeroes it, x is clamped
	/// to [-0.7, 0.7] and z to [-0.5, 0], and y is only ever set by Start.
	/// </summary>
	public float xDopCamOffset;
	public float yDopCamOffset;
	public float zDopCamOffset;

	/// <summary>
	/// Optional transform whose localPosition becomes the rigidbody's centre of mass; that value is
	/// read in the board's local space, which matches only when this is a direct child of the
	/// board.
	/// </summary>
	public Transform MassPoint;

	/// <summary>
	/// Window, in seconds, for the gap between two marker lifts: a gap above min and at most max
	/// triggers Jump.
	/// </summary>
	public float maxTimeForJump = 0.5f;
	public float minTimeForJump = 0f;

	/// <summary>
	/// Impulse size for both Jump (up) and the press-down (down).
	/// </summary>
	public float jumpForce = 50.0f;

	/// <summary>
	/// Prefab spawned as a marker for each finger that lands on a PlaceForLeg collider.
	/// </summary>
	public GameObject touchPref;


	/// <summary>
	/// Time of the last marker lift that did not trigger a jump.
	/// </summary>
	private float timeFirstFinger;

    /// <summary>
    /// The dictionaries and list must exist before the first Update, because inputControl reads
    /// them on that frame.
    /// </summary>
    void Start() {
        xDopCamOffset = 0;
        yDopCamOffset = 0;
        zDopCamOffset = 0;
        Skate = transform;
        if (MassPoint)
        {
            Skate.GetComponent<Rigidbody>().centerOfMass = MassPoint.localPosition;
        }
        touchObjects = new Dictionary<int, GameObject>();
        touchRoads = new Dictionary<int, Vector3>();
        touchObjDirect = new List<GameObject>();
        // This pushes the first lift outside the jump window. With max 0.5 it is -1.5, so a lift at
        // Time.time 0.2 gives 1.7, which is above max 0.5, so no jump happens.
        timeFirstFinger = -(maxTimeForJump + 1);
    }

    /// <summary>
    /// The camera follows before input runs, so it uses the board position from before this frame's
    /// forces and rotation.
    /// </summary>
    void Update () {
		moveCam ();
		inputControl ();
	}
	private void moveCam() {
		if (cam) 
		{
			cam.position = new Vector3 (Skate.position.x + xCamOffset+xDopCamOffset, Skate.position.y + yCamOffset+yDopCamOffset, Skate.position.z + zCamOffset+zDopCamOffset);
		}
	}
	/// <summary>
	/// Walks every touch and updates per-finger state by phase. After the loop it turns the board
	/// toward the farthest marker's target if one was found. newPos carries either the board
	/// position or the nearest-marker offset point into that turn.
	/// </summary>
	private void inputControl() {
		int markerIndex = 0;
		Vector3 oldPos = Skate.position;
		Vector3 newPos = Skate.position;
		Vector3 endPos = Vector3.zero;
		bool isMainTouchDirectExist = false;
		Vector3 offsetForCamStab = Vector3.zero;

		Vector3 flatForward = new Vector3(Skate.forward.x,0,Skate.forward.z);

		direction =  Skate.position.normalized;
		start = Quaternion.FromToRotation(flatForward, direction);

        int mouseFinder = 0;
        int pointFinger = 0;

        for (int i = 0; i < Input.touchCount; ++i) {

			Touch touch = Input.GetTouch(i);

			// Two hits per touch: the physics ray decides what was tapped, and the plane through
			// the board gives mousePoint at board height.
			Ray ray = Camera.main.ScreenPointToRay(touch.position);
			RaycastHit hit;
			bool isRay = Physics.Raycast (ray, out hit);
            Plane plane = new Plane(Vector3.up, Skate.position);
            float enter;
            // Horizontal plane through the board. mousePoint uses enter whether or not the ray
            // hits it.
            bool isClick = plane.Raycast(ray, out enter);

            Vector3 mousePoint = ray.GetPoint(enter);

            bool isBreakTouch = false;

            if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
            {
               
                int fingerId = touch.fingerId;
                GameObject touchObj;
                
                // A lift counts toward a jump only if the finger owned a marker. Example with max
                // 0.5: a lift at 3.0 stores 3.0, and a second lift at 3.3 gives 0.3, so Jump runs.
                // Two lifts in one frame give a gap of 0, which fails the strict > min test when
                // min is 0.
                if (touchObjects.TryGetValue(fingerId, out touchObj))
                {
                    removeTouchObj(touchObj);
                    touchObjects.Remove(fingerId);


                    if (maxTimeForJump >= (Time.time - timeFirstFinger)
                        && minTimeForJump < (Time.time - timeFirstFinger))
                    {
                        
                        Jump();
                        timeFirstFinger = -(maxTimeForJump + 1);
                    }
                    else
                    {
                        timeFirstFinger = Time.time;
                    }
                    // This goes on to the next touch, so another finger that lifts in the same frame
                    // is seen too.
                    continue;
                }
                Vector3 roadPos;
                // A lifted ground finger just forgets its road point; no force is applied on
                // release.
                if (touchRoads.TryGetValue(fingerId, out roadPos))
                {
                    touchRoads.Remove(fingerId);
                    isBreakTouch = true;
                    continue;
                }
            }
            if (isBreakTouch)
            {
                break;
            }
            mouseFinder = 0;
			pointFinger = 0;
			// Linear scan for the marker nearest the camera (mouseFinder) and the one farthest
			// from it (pointFinger). Both start at index 0, and while either current best is a
			// destroyed object neither index moves.
			for (int j = 1; j < touchObjDirect.Count; j++) {
				GameObject tempMouseFinder = touchObjDirect [mouseFinder];
				GameObject tempPointFinger = touchObjDirect [pointFinger];
				if (tempMouseFinder && tempPointFinger)
				{
					if ((tempMouseFinder.transform.position - cam.position).magnitude > (touchObjDirect [j].transform.position - cam.position).magnitude)
					{
						mouseFinder = j;
					}
					if ((tempPointFinger.transform.position - cam.position).magnitude < (touchObjDirect [j].transform.position - cam.position).magnitude)
					{
						pointFinger = j;
					}
				}
            }

			if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved) 
			{
                // After a collision, steering waits 0.2 s. The wait drains once per held touch per
                // frame, so two fingers clear it twice as fast.
                if (stun>0)
                {
                    stun-=Time.deltaTime;
                }
                else {
                    if (touch.phase == TouchPhase.Moved) {
                        // Clears spin on each frame the finger moves, so the board keeps no
                        // leftover angular velocity while steered.
                        Skate.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                    }
                    if (isGrounded && touchRoads.ContainsKey(touch.fingerId)) {
                        // The push points from the new finger point back to the old one, so
                        // dragging backward drives the board forward. The offset is capped at
                        // length 1, so at fixedDeltaTime 0.02 each impulse is at most 60.
                        var dist = touchRoads[touch.fingerId] - mousePoint;
                       
                            if (dist.magnitude > 1) {
                                dist.Normalize();
                            }
                        
                            Skate.transform.GetComponent<Rigidbody>().AddForce(
                                dist * 3000f *
                                Time.fixedDeltaTime, ForceMode.Impulse);
                        
                            // Storing the new point makes the next frame's push depend only on the
                            // movement since this frame.
                            touchRoads[touch.fingerId] = mousePoint;

                    }
                    newPos = Skate.position;
                    if (touchObjects.ContainsKey(touch.fingerId))
                    {
                        // IndexOf finds this finger's marker in the newest-first list, and that
                        // index is then compared with the nearest and farthest indices found
                        // above.
                        markerIndex = touchObjDirect.IndexOf(touchObjects[touch.fingerId]);
                        GameObject touchObj = touchObjDirect[markerIndex];
                        Vector3 currentPos = Skate.transform.position;
                        Vector3 touchObjPos = touchObj.transform.position;
                        // start is the flat rotation from the board's heading to this marker; the
                        // turn after the loop undoes it.
                        direction = new Vector3((touchObj.transform.position - Skate.position).x, 0, (touchObj.transform.position - Skate.position).z).normalized;
                        start = Quaternion.FromToRotation(flatForward, direction);
                        if (markerIndex == mouseFinder && touchObjDirect.Count > 1 && isClick) {
                            // This is the board moved by the finger's offset from the marker, and
                            // the Lerp keeps 10*fixedDeltaTime of it (0.2 at 0.02). Example: a
                            // finger 1 unit to +x of the marker moves oldPos 0.2 in x and lowers
                            // xDopCamOffset by 0.2.
                            offsetForCamStab =  mousePoint-touchObjPos +currentPos;
                            newPos = offsetForCamStab;
                            oldPos = Vector3.Lerp(currentPos, newPos, Time.fixedDeltaTime*10);

                            xDopCamOffset -= oldPos.x - currentPos.x;
                            if (xDopCamOffset > 0.7f)
                            {
                                xDopCamOffset = 0.7f;
                            }
                            if (xDopCamOffset < -0.7f)
                            {
                                xDopCamOffset = -0.7f;
                            }

                            // The +0.05 per frame pulls z back toward its 0 cap when no drag
                            // opposes it.
                            var temp = zDopCamOffset - (oldPos.z - currentPos.z)+0.05f;
                            if (temp < -0.5f)
                            {
                                temp = -0.5f;
                            }
                            if (temp > 0.0f)
                            {
                                temp = 0.0f;
                            }
                            zDopCamOffset = temp;
                        }
						// The farthest marker, when its ray hits a collider and the board's plane,
						// sets the point the board turns toward.
						if (markerIndex == pointFinger && isRay && isClick) {
							endPos = mousePoint;
							isMainTouchDirectExist = true;
						}
					}
                }
                isBreakTouch = true;
            }
			// A new touch on a PlaceForLeg collider gets a marker unless the finger already has
			// one; other non-board hits while grounded become road points for pushing.
			if (touch.phase == TouchPhase.Began) {
				isMainTouchDirectExist = false;
				if (isRay) {
					if (hit.collider.tag == "PlaceForLeg") {
						GameObject touchObj;
						if (!touchObjects.TryGetValue (touch.fingerId, out touchObj)) {
							touchObj = Instantiate (touchPref);
							// Set before parenting, when local and world rotation are the same, so
							// the marker ends with the board's rotation; the position is then set
							// in world space at the hit point.
							touchObj.transform.localRotation = Skate.transform.rotation;
							touchObj.transform.parent = Skate.transform;
							touchObj.transform.position = hit.point;

							touchObjects.Add (touch.fingerId, touchObj);
							// Inserting at index 0 keeps the newest marker first, which
							// removeTouchObj relies on when it re-aims at touchObjDirect[0].
							touchObjDirect.Insert (0, touchObj);
						}
						//если нажали ногой в землю, быстро сняли ногу и затем сново нажали на ноге:
						if (canPressToGround && !isGrounded) {
							Skate.GetComponent<Rigidbody> ().AddForce (Vector3.down * jumpForce, ForceMode.Impulse);
							canPressToGround = false;
						}
					}
                    else
                        if(isGrounded && hit.collider.tag !="Skate")
                    {
                       
                        Vector3 roadPos;
                        // If the finger already has a road point it is replaced, so the next push
                        // starts from this touch.
                        if (!touchRoads.TryGetValue(touch.fingerId, out roadPos))
                            {
                            touchRoads.Add(touch.fingerId, mousePoint);
                        }
                        else {
                            touchRoads[touch.fingerId] = mousePoint;
                        }
                        
                        
                    }
				}
			}
		}
		// Turns only the yaw toward endPos, keeping pitch and roll. Each frame covers
		// 6*fixedDeltaTime of the turn, which is 0.12 at 0.02 s.
		if (isMainTouchDirectExist && pointFinger < touchObjDirect.Count) {
			GameObject touchObj = touchObjDirect [pointFinger];
			if (touchObj) {
				direction = new Vector3 ((touchObj.transform.position - Skate.position).x, 0, (touchObj.transform.position - Skate.position).z).normalized;
				start = Quaternion.FromToRotation(flatForward, direction);
				Vector3 endDirection =new Vector3 ((endPos - newPos).x, 0, (endPos - newPos).z).normalized;
				Quaternion turn = Quaternion.FromToRotation (flatForward, endDirection);


				if (Skate.up.y < 0) {
					turn = Quaternion.Inverse (turn);
				}
				// Multiplying by the inverse of start makes turn the rotation that carries the
				// board-to-marker direction onto the direction from newPos to endPos.
				turn *= Quaternion.Inverse (start);
				turn = Quaternion.Slerp (Skate.rotation, Skate.rotation*turn, Time.fixedDeltaTime*6);
				Quaternion rotEnd = Quaternion.Euler (Skate.rotation.eulerAngles.x, turn.eulerAngles.y, Skate.rotation.eulerAngles.z);
				Skate.GetComponent<Rigidbody> ().MoveRotation (rotEnd);
			}
		}
	}
	/// <summary>
	/// Upward impulse, applied only while grounded.
	/// </summary>
	public void Jump() {
		if (isGrounded) {


			Skate.GetComponent<Rigidbody>()
				.AddForce(Vector3.up* jumpForce, ForceMode.Impulse);
		}
	}
	/// <summary>
	/// Set by Ground contacts in the collision callbacks; it gates pushing, jumping and the
	/// press-down.
	/// </summary>
	private bool isGrounded = true;
	/// <summary>
	/// Every collision restarts the stun, Ground landings included.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.tag == "Ground") {
			isGrounded = true;
		}
        stun = 0.2f;
	}
	/// <summary>
	/// Leaving Ground arms the one-shot press-down impulse.
	/// </summary>
	void OnCollisionExit(Collision collision)
	{
		if (collision.collider.tag == "Ground") {
			isGrounded = false;
			canPressToGround = true;
		}
	}
	/// <summary>
	/// Restores the flag if one Ground contact ended while another continues.
	/// </summary>
	void OnCollisionStay(Collision collision)
	{
		if (collision.collider.tag == "Ground") {
			isGrounded = true;
		}
	}
	private bool canPressToGround = false;
	private Quaternion oldRot;
	/// <summary>
	/// The board's own transform, set in Start.
	/// </summary>
	Transform Skate;
	/// <summary>
	/// direction and start are shared by inputControl and removeTouchObj; the turn step recomputes
	/// them before use.
	/// </summary>
	Vector3 direction;
	Quaternion start;

	/// <summary>
	/// All live markers, newest first; the nearest and farthest indices from inputControl index
	/// into it.
	/// </summary>
	List<GameObject> touchObjDirect;


	/// <summary>
	/// fingerId to that finger's marker; each entry must be removed together with its list entry.
	/// </summary>
	Dictionary<int, GameObject> touchObjects;
    /// <summary>
    /// fingerId to the last board-height point of a ground drag.
    /// </summary>
    Dictionary<int, Vector3> touchRoads;

    private float stun;

    /// <summary>
    /// Drops the marker from the list and destroys it, then re-aims direction and start at the new
    /// first marker. Callers remove the dictionary entry themselves.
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
                    start = Quaternion.FromToRotation(flatForward, direction);
                }
            }
        }
    }

	/// <summary>
	/// Removes markers the main camera can no longer see. A ray toward each marker, limited to its
	/// distance plus 1, that hits another collider first counts as blocked. Ids are removed after
	/// the loop because a Dictionary cannot change while it is enumerated.
	/// </summary>
	private void checkSkateTouch() {
		List<int> delIndexs = new List<int> ();
		foreach (int id in touchObjects.Keys) {
			GameObject touch = touchObjects[id];
			Ray ray = new Ray (Camera.main.transform.position, touch.transform.position - Camera.main.transform.position);
			RaycastHit hit;
			bool isRay = Physics.Raycast (ray, out hit, (touch.transform.position - Camera.main.transform.position).magnitude + 1);

			if (isRay && hit.collider.gameObject != touch.gameObject) {
				delIndexs.Add (id);
                removeTouchObj(touch);
            }
		}
		foreach (int id in delIndexs) {
			touchObjects.Remove (id);
		}
	}
	public void FixedUpdate () {
		moveCam ();
	}
    /// <summary>
    /// A button in the top-right corner, a tenth of the screen wide and a twentieth high, reloads
    /// scene 0.
    /// </summary>
    public void OnGUI()
    {
        if (GUI.Button(new Rect(Screen.width * 0.9f, 0, Screen.width * 0.1f, Screen.height * 0.05f), "R")){
            Application.LoadLevel(0);
        }
    }
}
