/*
 * Shared base for the skate's interchangeable physics states. On Start it finds the SkateScript on
 * the Skate transform and takes its BaseStats, and the stats property reads and writes that
 * object's NewStats. Collision callbacks rescale the stored velocity along the contact normal, and
 * a hit on anything not tagged Ground starts a short stun that blocks the base Rotate until
 * FixedUpdate counts it down. Subclasses override Jump and isTouchesFixed and share the protected
 * stun counter.
 */
using UnityEngine;

public class BaseSkatePhysics : MonoBehaviour, ISkate {
	/// <summary>
	/// Forwards to the NewStats held by SkateStats, so it can be used only after Start has set
	/// SkateStats; setting it replaces that shared object.
	/// </summary>
	public NewStats stats{ get{ return SkateStats.stats; } set { SkateStats.stats = value; }}
	public Transform Skate;

	public SkateScript skateScript;
	public GameObject skateModel;
	public bool isAccelerationEnabled;

	public bool isGrounded = true;
	public float jumpForce = 450;
	
	public Vector3 skateForward = Vector3.forward;
	public BaseStats SkateStats;
	
	protected float jumpTimer = -9999999;
	
	protected float stun;
	protected bool canPressToGround;

	// Use this for initialization
	public void Start () {
		isAccelerationEnabled = true;
		skateScript = Skate.gameObject.GetComponent<SkateScript>();
		SkateStats = skateScript.Stats;
	}
	
	// Update is called once per frame
	void Update () {
	}

	void FixedUpdate()
	{
		// The countdown can end slightly below zero, which Rotate still treats as not stunned.
		if (stun > 0){
			stun -= Time.deltaTime;
		}
	}

	public virtual void Rotate(Quaternion newRotation)
	{
		if (stun <= 0){
		// Slerp with t = 40 * deltaTime: at a 0.02 s step t is 0.8, so each call covers 80% of the
		// remaining angle, and once t reaches 1 the rotation snaps to the target.
		Skate.GetComponent<Rigidbody>().rotation = Quaternion.Slerp(Skate.GetComponent<Rigidbody>().rotation, newRotation, 40 * Time.deltaTime);}
	}

	public virtual void Jump()
	{

	}
	public virtual bool isTouchesFixed()
	{
		// Base physics reports touches as fixed; CustomSkatePhysics returns false and
		// physicsJumpState reports its own flag.
		return true;
	}

	//Столкновение расчитывается через скорость, т.к. нет RB, если считать по силам
	//то будет совершенно не тот эффект
	void OnCollisionEnter(Collision collision)
	{
		// The negated normal of the first contact becomes a per-axis multiplier on velocity, and
		// axes that are exactly zero become 1 so those velocity components pass unchanged.
		// Example: normal (0,0,1) gives (1,1,-1), so velocity (2,0,10) becomes (2,0,-10) and then
		// (0.5,0,-2.5) after the divide by 4.
		Vector3 ContactVector = -collision.contacts[0].normal;
		Debug.Log("CONTACT:" + ContactVector);
		if (ContactVector.x == 0)
			ContactVector.x = 1;
		if (ContactVector.y == 0)
			ContactVector.y = 1;
		if (ContactVector.z == 0)
			ContactVector.z = 1;

		Vector3 fres = new Vector3((stats.velocity.x) * ContactVector.x, (stats.velocity.y) * ContactVector.y, (stats.velocity.z) * ContactVector.z);
		fres /= 4;
		stats.velocity = fres;
		// Ground contacts still damp velocity, but only other tags stun.
		if (collision.collider.tag != "Ground"){
			Stun ();}
	}

	void OnCollisionStay(Collision collision)
	{

		if (collision.collider.tag != "Ground") {
			// While a non-Ground collider stays in contact, the same per-axis flip is applied
			// every step and the result is divided by 51 * deltaTime, which is 1.02 at a 0.02 s
			// step.
			Vector3 ContactVector = -collision.contacts [0].normal;
			if (ContactVector.x == 0)
				ContactVector.x = 1;
			if (ContactVector.y == 0)
				ContactVector.y = 1;
			if (ContactVector.z == 0)
				ContactVector.z = 1;

			Vector3 fres = new Vector3((stats.velocity.x) * ContactVector.x, (stats.velocity.y) * ContactVector.y, (stats.velocity.z) * ContactVector.z);
			fres /= 51 * Time.deltaTime;
			stats.velocity = fres;
		}
	}

	void OnTriggerEnter(Collider other)
	{
	}

	public void Stun()
	{	
		// Each call resets the stun window to 0.2 s instead of adding to what remains.
		stun = 0.2f;
	}
}
