/*
 * Rigidbody-driven controller. Move pushes the body along skateForward with AddForce. Jump only
 * plays an animation and arms jumpTimer, and jump2 applies the upward impulse if the skate is
 * still grounded. Rotate snaps the body to the requested rotation and then strips pitch, roll and
 * spin. Its Start, Update and FixedUpdate are empty, so movement happens only when these methods
 * are called.
 */
using UnityEngine;

public class SkatePhysicsController : BaseSkatePhysics {
	
	//Основной физический контроллер, управлябщий перемещением скейта

	public Transform Skate;

	public GameObject skateModel;

	private float stun;
	private bool canPressToGround;


	public float skate_autospeed = 200;


	public bool isGrounded = true;
	public float jumpForce = 450;

	private float jumpTimer = -9999999;

	public Vector3 skateForward = Vector3.forward;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void FixedUpdate()
	{
	}

	public override void Rotate(Quaternion newRotation)
	{
		Skate.GetComponent<Rigidbody>().rotation = newRotation;
		clearRotation();
	}

	public void Move()
	{
		autoAccelerateSkate();


	}

	public void Jump()
	{
		if (isGrounded) 
		{
			// Any jumpTimer above -99999 counts as armed for jump2, and this class never counts it
			// down.
			jumpTimer = 0.07f;
			if (Vector3.Dot(Skate.forward, skateForward) < 0){
				skateModel.GetComponent<Animation>().Play("skate_jump_animation_back",PlayMode.StopAll);
			}
			else
			{
				skateModel.GetComponent<Animation>().Play("skate_jump_animation",PlayMode.StopAll);
			}
		}
	}

	public void jump2()
	{
		// Fires once per arming: after the impulse jumpTimer goes back to -99999, which fails this
		// test until Jump arms it again.
		if (jumpTimer > -99999 && isGrounded) 
		{
			Debug.Log("JUMP2");
			// An impulse changes momentum at once, so the upward speed gained is jumpForce divided
			// by the body's mass.
			Skate.GetComponent<Rigidbody>().AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
			jumpTimer = -99999;
		}
	}



	public void clearRotation()
	{
		// Keeps only yaw and clears spin and angular drag, so the body stays level after any
		// rotation.
		Skate.GetComponent<Rigidbody>().rotation = Quaternion.Euler(0, Skate.GetComponent<Rigidbody>().rotation.eulerAngles.y, 0);
		Skate.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		Skate.GetComponent<Rigidbody>().angularDrag = 0;
	}


	private void autoAccelerateSkate()
	{
	
			if (isGrounded){
				// ForceMode.Acceleration ignores mass. Only the part along skateForward is kept,
				// and it is flipped to point forward. Example: autospeed 200 at a 0.02 s step with
				// the board facing skateForward adds a vector of length 4.
				Vector3 toForce = skate_autospeed * Skate.forward * Time.fixedDeltaTime;
				toForce = Vector3.Project(toForce, skateForward);
				if (Vector3.Dot(toForce, skateForward) < 0){
					toForce *= -1;
				}
				Skate.GetComponent<Rigidbody>().AddForce(toForce, ForceMode.Acceleration);
			}

	}

}
