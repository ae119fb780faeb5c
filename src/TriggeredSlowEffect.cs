/*
 * Lasting slow effect. On apply it takes the Animator of the MainCamera-tagged object and sets its
 * badRoad flag; each update lowers speed, and on finish it clears the flag.
 */
using UnityEngine;

public class TriggeredSlowEffect : BaseEffect {

	public Animator camAnimator;

	public override bool isInstantEffect()  {return false;}

	public override void WillApply(BaseStats stats)
	{
		base.WillApply (stats);
		camAnimator = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Animator>();
		camAnimator.SetBool("badRoad", true);
		Debug.Log("badRoad");
	}

	public override void Update (float deltaTime)
	{
		base.Update (deltaTime);
		// Speed is multiplied by (1 - deltaTime) each step: after one second of 0.02 s steps about
		// 36% remains.
		parent.stats.speed = parent.stats.speed - parent.stats.speed * deltaTime;
	}

	public override void Finished ()
	{
		base.Finished ();
		camAnimator.SetBool("badRoad", false);
	}
}
