/*
 * Airborne physics state. On Start it sets an upward jump velocity and a downward gravity, records
 * whether the jump began above startY with no slider contact, and plays the jump animation. Each
 * FixedUpdate adds gravity into jumpForce and moves the Rigidbody by the stored velocity plus that
 * vertical term. It lands by switching to CustomSkatePhysics once falling at or below startY, and
 * switches to SlidingPhysicsState when a ray between slider points hits a Slider. startY is
 * static, so the first instance's lookup is shared by later ones.
 */
using UnityEngine;

public class physicsJumpState : BaseSkatePhysics {

	public Vector3 jumpForce;
	public Vector3 gravity;

	public static float startY = -100;

	private bool _isTouchesFixed;

	private bool isJumpStartOnGround;


	// Use this for initialization
	void Start () {
		base.Start();
		// Example: starting at 25 up with 80 down, the rise lasts about 25/80 = 0.31 s and peaks
		// about 25²/(2·80) = 3.9 units above the start.
		jumpForce = Vector3.up * 25;
		gravity = Vector3.down * 80;
		// -100 marks startY as not yet read; because the field is static, the value found persists
		// for the rest of the process.
		if(startY == -100)
		{
			startY = FindObjectOfType<GameInitializer>().SkateStartPoint.position.y;
		}

		if(!(checkIsAnySlideCollide()) && startY < skateScript.transform.position.y){
			isJumpStartOnGround = true;
		}
		else
		{
			isJumpStartOnGround = false;
		}
		_isTouchesFixed = true;
		JumpAnimation();
	}
	
	void JumpAnimation()
	{
		if (Vector3.Dot(Skate.forward, skateForward) < 0){
			skateModel.GetComponent<Animation>().Play("skate_jump_animation_back",PlayMode.StopAll);
		}
		else
		{
			skateModel.GetComponent<Animation>().Play("skate_jump_animation",PlayMode.StopAll);
		}
	}

	public override bool isTouchesFixed()
	{
		return _isTouchesFixed;
	}

	// Update is called once per frame
	void FixedUpdate () {
		if (stun > 0)
		{
			stun -= Time.deltaTime;
			if(stun < 0){
				stun = 0;
			}
		}

		jumpForce = jumpForce + gravity * Time.deltaTime;
		Vector3 prevP = Skate.gameObject.GetComponent<Rigidbody>().position;
		Vector3 newPos = prevP + skateScript.velocity * Time.deltaTime;

		// A positive dot with gravity means the skate is falling; touches stop counting as fixed
		// within 5 units above startY.
		if (newPos.y - startY < 5 && Vector3.Dot(jumpForce, gravity) > 0){
			_isTouchesFixed = false;
		}

		newPos += jumpForce * Time.deltaTime;


		// y is clamped to startY, so the landing position never goes below the ground line, and
		// the state switch is requested before the MovePosition below.
		if (newPos.y <= startY && Vector3.Dot(jumpForce, gravity) > 0){
			newPos.y = startY;
			skateScript.ShakeCam();
			skateScript.setPhysicsState("CustomSkatePhysics");
		}

		Skate.gameObject.GetComponent<Rigidbody>().MovePosition(newPos);
		
		//предотвращение прохождения 
		if(checkIsAnySlideCollide()){
			// While falling, any slider hit starts a slide; while still rising, it does so only if
			// the jump began above startY with no slider contact.
			if (Vector3.Dot(jumpForce, gravity) > 0 || isJumpStartOnGround){
				skateScript.setPhysicsState("SlidingPhysicsState");
			}
		}
	}

	private bool checkIsAnySlideCollide(){
		for (int i = 0; i < skateScript.sliders.Length; i ++){
			for (int j = 0; j < skateScript.sliders.Length; j ++){
				// Returns at the first ordered pair whose ray hits a Slider.
				if (j != i){
					if(CheckSliderCollide(skateScript.sliders[i].position, skateScript.sliders[j].position)){
							return true;
					}
				}
			}
		}
		return false;
	}

	public bool CheckSliderCollide(Vector3 pos1, Vector3 pos2)
	{
		Vector3 span = pos2 -pos1;
		var ray = new Ray(pos1, span); //создаем луч
		
		// Same ray test as in SlidingPhysicsState, except that it records no bottom position.
		RaycastHit[] hits = Physics.RaycastAll(ray, span.magnitude);  //отправляем луч в новом направлении от позиции
		if (hits.Length > 0)
		{
			foreach (RaycastHit hit in hits){
				Debug.Log(hit.collider.gameObject.tag);
				if (hit.collider.gameObject.tag == "Slider")
				{	
					return true;
				}
			}
		}
		return false;
	}
}
