/*
 * Drives a touch-controlled skateboard: a follow camera, foot markers placed on the board, pushing
 * along the road, steering and jumping. A touch beginning on a PlaceForLeg collider spawns a
 * marker parented to the board, while a grounded touch on another non-Skate collider is kept as a
 * road point whose drag pushes the board. Of the markers, the one nearest the camera slides the
 * board and the camera's extra offset, and the farthest sets a turn target. Ground collision
 * callbacks keep isGrounded, and FixedUpdate presses the board down while feet are on it and drops
 * markers hidden from the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkateScriptBack : MonoBehaviour {
  
  public Transform cam;
  public float xCamOffset;
  public float yCamOffset;
  public float zCamOffset;

  /// <summary>
  /// Extra camera offset driven by the near-foot slide, kept within ±0.7 in x and between -0.5 and
  /// 0 in z.
  /// </summary>
  public float xDopCamOffset;
  public float yDopCamOffset;
  public float zDopCamOffset;

  public Transform MassPoint;
  public float minTimeForJump;
  /// <summary>
  /// A marker lift jumps only when it comes more than minTimeForJump and at most maxTimeForJump
  /// seconds after the previous non-jumping lift.
  /// </summary>
  public float maxTimeForJump = 0.5f;
  public float jumpForce = 50;
  public GameObject touchPref;



  private float timeFirstFinger;
  private Transform Skate;
  private Vector3 direction;
  /// <summary>
  /// Rotation from the board's flat forward to a flat direction, recomputed from marker positions
  /// and undone when steering.
  /// </summary>
  private Quaternion start;

  bool isGrounded;
  /// <summary>
  /// Set on leaving the ground, cleared after one mid-air leg press pushes the board down.
  /// </summary>
  bool canPressToGround;

  Quaternion oldRot;


  /// <summary>
  /// Foot markers with the newest first; stopgo, turnGo and fingNumber are positions in this list.
  /// </summary>
  private List<GameObject> touchObjDirect;

  /// <summary>
  /// Per finger, the last road point under it, used to push the board by the drag between frames.
  /// </summary>
  private Dictionary<int, Vector3> touchRoads;
  private Dictionary<int, GameObject> touchObjects;

  void Start () {
    xDopCamOffset = 0;
    yDopCamOffset = 0;
    zDopCamOffset = 0;
    this.Skate = this.transform;
	// Moves the rigidbody's center of mass to MassPoint when one is assigned.
	if(MassPoint) {
	  Skate.GetComponent<Rigidbody>().centerOfMass = this.MassPoint.localPosition;
	}
	touchObjects = new Dictionary<int, GameObject>();
	touchRoads = new Dictionary<int, Vector3>();
    touchObjDirect = new List<GameObject>();

    // Puts the last-release time before the clock's start by more than the window, so the first
    // release cannot jump.
    timeFirstFinger = -(maxTimeForJump + 1);
  }

  void Update () {
    moveCam();
    inputControl();
  }

  /// <summary>
  /// Called from both Update and FixedUpdate; places the camera at the board plus the fixed offset
  /// plus the foot-driven extra offset.
  /// </summary>
  void moveCam(){
	if(this.cam)
	this.cam.position = new Vector3(Skate.position.x + xCamOffset + xDopCamOffset, Skate.position.y + yCamOffset + yDopCamOffset, Skate.position.z + zCamOffset + zDopCamOffset);
  }

  void inputControl(){
	int fingNumber = 0;
	Vector3 moveVec = this.Skate.position;
	Vector3 forwardPos = this.Skate.position;

	Vector3 StopPoint = Vector3.zero;
	bool needToTurn = false;


	Vector3 lookDir = Vector3.zero;

	Vector3 forw = new Vector3(Skate.forward.x, 0, Skate.forward.z);

	// Until a marker replaces it, direction points flat from the world origin to the board.
	this.direction = new Vector3(Skate.position.x,0,Skate.position.z).normalized;
    this.start = Quaternion.FromToRotation(forw, direction);

	int stopgo= 0;
	int turnGo = 0;

	foreach(var touch in Input.touches){
	  var ray = Camera.main.ScreenPointToRay(touch.position);
	  RaycastHit hit;
	  var raycast = Physics.Raycast(ray, out hit);

	  var pl = new Plane(Vector3.up, Skate.position);

	  float rayDistance;
	  // rayPoint is where the touch ray meets a horizontal plane at board height; onPlane gates
	  // the near-foot slide and the turn.
	  bool onPlane = pl.Raycast(ray, out rayDistance);
	  Vector3 rayPoint = ray.GetPoint(rayDistance);

	  // With minimum 0 and maximum 0.5, marker lifts at 10.0 s and 10.3 s jump, and a third at
	  // 10.5 s only starts a new window, since the jump reset the timer.
	  if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled){
		int finId = touch.fingerId;
		GameObject findedTouch;
		if(touchObjects.TryGetValue(finId, out findedTouch)){
		  touchObjects.Remove(finId);
          removeTouchObj(findedTouch);

		  if(maxTimeForJump >= (Time.time - timeFirstFinger) && minTimeForJump < (Time.time - timeFirstFinger)){
			Jump();
			timeFirstFinger = -(maxTimeForJump + 1);

		  }else{
			timeFirstFinger = Time.time;
		  }

		}

		Vector3 roadTouch;
		if(touchRoads.TryGetValue(finId, out roadTouch)){
		  touchRoads.Remove(finId);
		}

	  }



	  // Among the foot markers, stopgo becomes the one nearest the camera and turnGo the farthest.
	  // Index 0 only serves as the starting candidate, and both are picked again for each touch, from
	  // the markers left after earlier touches' lifts.
	  stopgo = 0;
	  turnGo = 0;
	  for (int i = 1; i < touchObjDirect.Count; i++){
		if((touchObjDirect[stopgo].transform.position - cam.position).magnitude
		  > (touchObjDirect[i].transform.position - cam.position).magnitude){
		  stopgo = i;
		}

		if((touchObjDirect[turnGo].transform.position - cam.position).magnitude
		  < (touchObjDirect[i].transform.position - cam.position).magnitude){
		  turnGo = i;
		}  
	  }
	  

	  if(touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved){

		if(isGrounded && touchRoads.ContainsKey(touch.fingerId)){
		  // Pushes the board against the finger's drag since the last frame, capped at length 1.
		  // At the default 0.02 s step, the largest change is 3000 * 0.02 = 60 units/s per frame.
		  Vector3 lastPos = touchRoads[touch.fingerId] - rayPoint;
		  // Road-point drags are handled only for fingers whose touch began on a grounded non-leg
		  // collider.
		  if(lastPos.magnitude > 1)
			lastPos.Normalize();
		  Skate.transform.GetComponent<Rigidbody>().AddForce(lastPos * 3000 * Time.fixedDeltaTime, ForceMode.VelocityChange);
          
		  // The stored point is replaced so the next frame pushes only by new drag.
		  touchRoads.Remove(touch.fingerId);
		  touchRoads.Add(touch.fingerId, rayPoint);
		}

         
          forwardPos = Skate.position;
		if(touchObjects.ContainsKey(touch.fingerId)){
		  // The marker's list position is compared with the near and far picks below.
		  fingNumber = touchObjDirect.IndexOf(touchObjects[touch.fingerId]);

		  GameObject touchObj = touchObjDirect[fingNumber];

		  Vector3 oldTouchObjPos = touchObj.transform.position;
		  Vector3 oldSkatePos = Skate.transform.position;
		  this.direction = new Vector3((touchObj.transform.position - Skate.position).x,0,(touchObj.transform.position - Skate.position).z).normalized;
            this.start = Quaternion.FromToRotation(forw, direction);

		  // With at least two markers, the near one moves the board as the finger leaves it, eased
		  // by fixedDeltaTime * 10, which is 0.2 at the default 0.02 s step.
		  if(fingNumber == stopgo && touchObjDirect.Count > 1 && onPlane){
			Vector3 nextPos = rayPoint - oldTouchObjPos + oldSkatePos;
			forwardPos = new Vector3(nextPos.x, oldSkatePos.y ,nextPos.z);

			moveVec = Vector3.Lerp(oldSkatePos, forwardPos, Time.fixedDeltaTime * 10);

			// The camera's extra offset moves opposite the board's step, clamped to ±0.7 in x.
			xDopCamOffset -= moveVec.x - oldSkatePos.x;
			if(xDopCamOffset > 0.7f)
			  xDopCamOffset = 0.7f;

			if(xDopCamOffset < -0.7f)
			  xDopCamOffset = -0.7f;

			// z gets the same opposite step, clamped between -0.5 and 0.
			float z = zDopCamOffset - (moveVec.z - oldSkatePos.z);

			if(z < -0.5f)
			  z = -0.5f;

			if( z > 0)
			  z = 0;

			zDopCamOffset = z;

		  }

		  // The far foot marker steers only when its ray hit a collider and the board's plane.
		  if(fingNumber == turnGo && raycast && onPlane){
			needToTurn = true;
			StopPoint = rayPoint;
		  }
		}
	  }

	  // A beginning touch clears needToTurn, dropping a turn set by an earlier touch this frame.
	  if(touch.phase == TouchPhase.Began){
		needToTurn = false;
		if(raycast){
		  if(hit.collider.tag == "PlaceForLeg"){
			GameObject touchObj;
			// A finger id that already has a marker keeps it and only moves it.
			if(!touchObjects.TryGetValue(touch.fingerId, out touchObj)){
			  touchObj = Object.Instantiate(touchPref);
			  touchObjects.Add(touch.fingerId, touchObj);
			  // New markers go first, so index 0 is always the newest.
			  touchObjDirect.Insert(0,touchObj);
			}

			touchObj.transform.parent = Skate.transform;
			touchObj.transform.position = hit.point;

			// The first leg press in the air after leaving the ground pushes the board down by
			// jumpForce, once per airtime.
			if(canPressToGround && !isGrounded){
			  Skate.transform.GetComponent<Rigidbody>().AddForce(Vector3.down * jumpForce, ForceMode.VelocityChange);
			  canPressToGround = false;
			}
		  }else{
			// While grounded, a touch on anything but the board or a leg spot starts or resets
			// that finger's road point.
			if(isGrounded && hit.collider.tag != "Skate"){
			  Vector3 roadPoint;
			  if(!touchRoads.TryGetValue(touch.fingerId, out roadPoint)){
				touchRoads.Add(touch.fingerId, rayPoint);
			  }else{
				touchRoads[touch.fingerId] = rayPoint;
			  }
			}
		  }
		}
	  }
	}
	// Turns the board toward StopPoint as seen from forwardPos, after undoing the rotation from
	// forward to the far marker's direction.
	if(needToTurn){
	  GameObject touchOb = touchObjDirect[turnGo];

	  this.direction = new Vector3((touchOb.transform.position - Skate.position).x,0,(touchOb.transform.position - Skate.position).z).normalized;
      this.start = Quaternion.FromToRotation(forw, direction);


	  lookDir = new Vector3((StopPoint - forwardPos).x,0,(StopPoint - forwardPos).z).normalized;
	  Quaternion looked = Quaternion.FromToRotation(forw,lookDir);


	  // When the board is upside down, the target rotation is inverted.
	  if(Skate.up.y < 0){
		looked = Quaternion.Inverse(looked);
	  }
	  looked *= Quaternion.Inverse(this.start);

	  this.oldRot = looked;

	  // Eases toward the target at fixedDeltaTime * 6, which is 0.12 of the way per frame.
	  looked = Quaternion.Lerp(Skate.rotation, Skate.rotation * looked, Time.fixedDeltaTime  * 6);

	  // Only the yaw of the eased rotation is applied; pitch and roll stay as they are.
	  Quaternion lastR = Quaternion.Euler(Skate.rotation.eulerAngles.x, looked.eulerAngles.y ,Skate.rotation.eulerAngles.z);

	  Skate.GetComponent<Rigidbody>().MoveRotation(lastR); 
	}


  }

  /// <summary>
  /// Does nothing in the air; on the ground gives an instant upward velocity change of jumpForce.
  /// </summary>
  public void  Jump () {
	if(isGrounded){
      Skate.transform.GetComponent<Rigidbody>().AddForce(Vector3.up * jumpForce, ForceMode.VelocityChange);
    }
  }

  void OnCollisionEnter( Collision collision ) {
    if( collision.collider.tag == "Ground") {
	  Debug.Log("enter");
	  isGrounded = true;
	}
  }

  /// <summary>
  /// Leaving the ground also arms the single mid-air press-down.
  /// </summary>
  void OnCollisionExit( Collision collision ) {
    if(collision.collider.tag == "Ground") {
	  Debug.Log("leave");
	  isGrounded = false;
	  canPressToGround = true;
	}
  }

  void OnCollisionStay(Collision collision){
    if(collision.collider.tag == "Ground"){
	  isGrounded = true;
	}
  }

  /// <summary>
  /// Destroys the marker and, if others remain, recomputes direction and start from the newest one.
  /// </summary>
  void removeTouchObj(GameObject touchObj){
    touchObjDirect.Remove(touchObj);
	Destroy(touchObj);

    if(touchObjDirect.Count > 0){
      GameObject touchOb = touchObjDirect[0];

	  Vector3 forw = new Vector3(Skate.forward.x, 0, Skate.forward.z).normalized;

	  this.direction = new Vector3((touchOb.transform.position - Skate.position).x,
		0,
		(touchOb.transform.position - Skate.position).z).normalized;
      this.start = Quaternion.FromToRotation (forw, direction);
	}
  }

  /// <summary>
  /// Drops each marker whose line from the camera first hits another collider within its distance
  /// plus 1; keys are removed after the loop because the dictionary cannot change while enumerated.
  /// </summary>
  void checkSkateTouch(){
    List<int> deletedKeys = new List<int>();
    foreach(var key in touchObjects.Keys){
      GameObject touchObj = touchObjects[key];

      Ray ray = new Ray(Camera.main.transform.position, touchObj.transform.position - Camera.main.transform.position);
      RaycastHit hit;

      bool raycast = Physics.Raycast(ray, out hit, (touchObj.transform.position - Camera.main.transform.position).magnitude + 1);
      if(raycast && hit.collider.gameObject != touchObj.gameObject){
        deletedKeys.Add(key);
		removeTouchObj(touchObj);
	  }
	}

    foreach(var key in deletedKeys){
      touchObjects.Remove(key);
	}
  }

  public void  FixedUpdate () {
	moveCam();

    if(touchObjDirect.Count > 0 && isGrounded){
      // With a foot down on the ground, lowers the board each step by (speed * 15 + 600) *
      // fixedDeltaTime; at 10 units/s and 0.02 s that is 15 units.
      Vector3 slideVec = ((Skate.GetComponent<Rigidbody>().velocity.magnitude * 15.0f + 600) * Vector3.down) * Time.fixedDeltaTime;
      
	  Skate.transform.position += slideVec;
	}

    checkSkateTouch();
  }

  public void OnGUI () {
    // A small button at the top right corner reloads scene 0.
    if(GUI.Button(new Rect(Screen.width * 0.9f, 0, Screen.width * 0.1f, Screen.height * 0.05f), "R")) {
      Application.LoadLevel(0);
    }
  }
}
