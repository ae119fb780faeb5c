/*
 * Physics state for sliding along a rail. Each FixedUpdate it points the stored velocity along
 * world forward at unchanged speed and lowers the skate toward the slider's bottom position.
 * Sliding continues only while a ray between some pair of skateScript.sliders points hits a
 * collider tagged Slider, and then the skate moves with MovePosition. Otherwise it calls Jump,
 * which switches to physicsJumpState. The first Slider hit supplies BottomPos, which then stays
 * fixed for this component.
 */
using UnityEngine;

public class SlidingPhysicsState : BaseSkatePhysics {

	
	public Vector3 slideVector;

	private Vector3 BottomPos;
	private bool isBottomPosSet;
	// Use this for initialization
	void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void FixedUpdate()
	{
		Vector3 prevP = Skate.gameObject.GetComponent<Rigidbody>().position;
		// Speed is kept but direction becomes world forward, so sideways motion is dropped while
		// sliding.
		skateScript.Stats.stats.velocity = skateScript.Stats.stats.velocity.magnitude * Vector3.forward;
		Vector3 newPos = prevP + skateScript.Stats.stats.velocity * Time.deltaTime;

		if(isBottomPosSet){
			if(skateScript.transform.position.y > BottomPos.y){
				// Descends at 80 units per second, and the step is clamped so the skate stops
				// exactly at BottomPos.y. Example: 0.5 above the bottom at a 0.02 s step, the 1.6
				// step is cut to 0.5.
				var descent = Vector3.down * 80f * Time.deltaTime;
				if((skateScript.transform.position + descent).y < BottomPos.y){
					descent = new Vector3(0f, BottomPos.y - skateScript.transform.position.y, 0f);
				}
				newPos += descent;
			}
		}

		// Each ordered pair of different sliders is tested, so every pair is tried in both
		// directions; after the first hit, the remaining pairs are skipped.
		bool hasSliderCollizion = false;
		
		for (int i = 0; i < skateScript.sliders.Length; i ++){
			for (int j = 0; j < skateScript.sliders.Length; j ++){
				if (!hasSliderCollizion && i != j){

					hasSliderCollizion = CheckSliderCollide(skateScript.sliders[i].position, skateScript.sliders[j].position);
				}
			}
		}

		// Losing contact with every slider ends the slide: the skate is not moved this step and
		// control passes to the jump state.
		if (!hasSliderCollizion){
			Jump();
		}
		else{
			Skate.gameObject.GetComponent<Rigidbody>().MovePosition(newPos);
		}
	}

	public override void Jump()
	{
		skateModel.GetComponent<Animation>().Play("idle", PlayMode.StopSameLayer);
		//обязательно идет раньше смены стейта
		//так как там идет учет ground позиции
		skateScript.setPhysicsState("physicsJumpState");
	}

	public bool CheckSliderCollide(Vector3 pos1, Vector3 pos2)
	{
		// The ray runs from pos1 toward pos2 and stops at their distance, so only colliders
		// between the two points count.
		Vector3 span = pos2 -pos1;
		var ray = new Ray(pos1, span); //создаем луч
		
		RaycastHit[] hits = Physics.RaycastAll(ray, span.magnitude);  //отправляем луч в новом направлении от позиции
		if (hits.Length > 0)
		{
			foreach (RaycastHit hit in hits){
				Debug.Log(hit.collider.gameObject.tag);
				if (hit.collider.gameObject.tag == "Slider")
				{	
					// Only the first Slider hit sets BottomPos; later hits, even on other sliders,
					// keep the earlier value.
					if(!isBottomPosSet){
						BottomPos = hit.collider.gameObject.GetComponent<SliderObjectScript>().BottomPosition.position;
						isBottomPosSet = true;
					}
					return true;
				}
			}
		}
		return false;
	}
}
