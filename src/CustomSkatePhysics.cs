/*
 * Ground physics state that moves the skate kinematically. Each FixedUpdate it turns
 * skateScript.velocity toward the board's forward or backward axis, caps it at maxSpeed and keeps
 * only its world x and z parts. It then moves the Rigidbody by that velocity with MovePosition
 * while zeroing the Rigidbody's own velocity. A hysteresis on the gap between maxSpeed and speed
 * switches automatic acceleration on and off, and that choice also picks the shoe animation. Jump
 * hands control to physicsJumpState through SkateScript.
 */
using UnityEngine;

public class CustomSkatePhysics : BaseSkatePhysics {

	/// <summary>
	/// Hysteresis bounds: auto-acceleration turns on when speed is 10 or more below maxSpeed and
	/// off once the gap is 0 or less, and in between it keeps its previous state.
	/// </summary>
	private float stopAutospeedDif = 0;
	private float startAutospeedDif = 10;
	
	private bool isAutospeedDifEnabled;

	void FixedUpdate()
	{
		if (stun > 0)
		{
			stun -= Time.deltaTime;
			if(stun < 0){
				stun = 0;
			}
		}

		Vector3 newVelocityDirection;

		// Picks whichever end of the board the velocity already points along, so a skate moving
		// backwards is steered toward -forward instead of being turned around.
		if (Vector3.Dot(skateScript.velocity, Skate.forward) < 0)
		{
			newVelocityDirection = Skate.forward * -1;
		}
		else
		{
			newVelocityDirection = Skate.forward;
		}

		// RotateTowards turns by at most 0.05 rad per step and changes the length by at most 1 *
		// deltaTime.
		skateScript.velocity = Vector3.RotateTowards(skateScript.velocity, newVelocityDirection, 
		                                             0.05f, 1f * Time.deltaTime);
		//ограничиваем неограниченный скейт
		skateScript.velocity = Vector3.ClampMagnitude(skateScript.velocity, stats.maxSpeed);
		
		//отбрасываем вертикальную составляющую
		skateScript.velocity = Vector3.Project(skateScript.velocity, Vector3.forward) + Vector3.Project(skateScript.velocity, Vector3.right);
		
		
		
		
		// Keeps only the yaw of the body. The stun == 0 test relies on the clamp above that sets
		// an expired stun to exactly 0, and while stunned the angular velocity is left as it is.
		Skate.GetComponent<Rigidbody>().rotation = Quaternion.Euler(0, Skate.GetComponent<Rigidbody>().rotation.eulerAngles.y, 0);
		if (stun == 0){
			Skate.gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		}
		// Zeroing the Rigidbody velocity leaves MovePosition as the only source of motion.
		Skate.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Skate.gameObject.GetComponent<Rigidbody>().MovePosition((Skate.gameObject.GetComponent<Rigidbody>().position + skateScript.velocity * Time.deltaTime));
	
		// Example: with maxSpeed 30 and speed 18 the gap is 12, so acceleration turns on and stays
		// on until speed reaches 30.
		float spdDif = skateScript.Stats.stats.maxSpeed - skateScript.Stats.stats.speed;
		if(spdDif >= startAutospeedDif) {
			isAutospeedDifEnabled = true;

		}
		
		if(spdDif <= stopAutospeedDif) {
			isAutospeedDifEnabled = false;
		}

		isAccelerationEnabled = isAutospeedDifEnabled;


		if (isAccelerationEnabled && isGrounded){
			autoAccelerateSkate();

			// When the board faces against skateForward the shoes are turned 180 degrees, so the
			// acceleration animation matches the direction of travel.
			if (Vector3.Dot(Skate.forward, skateForward) < 0){
				skateScript.shoesContainer.transform.localRotation = Quaternion.Euler(0,180,0);
			}
			else{
				skateScript.shoesContainer.transform.localRotation = Quaternion.identity;
			}
			skateScript.shoesContainer.GetComponent<Animation>().Play("SkateAcceleration", PlayMode.StopAll);
		}
		else {
			skateScript.SetIdleAnim();
		}
	}
	
	void autoAccelerateSkate()
	{
		if (isGrounded && stats.isAlive){
			// Projection and the sign check keep the push along +skateForward, so even a negative
			// acceleration pushes forward.
			Vector3 toForce = stats.acceleration * Time.deltaTime * skateForward;
			toForce = Vector3.Project(toForce, skateForward);
			if (Vector3.Dot(toForce, skateForward) < 0){
				toForce *= -1;
			}
			skateScript.velocity += toForce;
		}
	}

	public override bool isTouchesFixed()
	{
		return false;
	}

	public override void Jump()
	{
		skateScript.SetIdleAnim();
		//обязательно идет раньше смены стейта
		//так как там идет учет ground позиции
		skateScript.setPhysicsState("physicsJumpState");
	}
}
