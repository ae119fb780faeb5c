/*
 * Instant effect that marks the skate dead by setting isAlive to false, without calling the base
 * WillApply.
 */
using UnityEngine;

public class instantKillEffect : BaseEffect {

	public override void WillApply(BaseStats stats)
	{

		Debug.Log("IS ALIVE");
		stats.stats.isAlive = false;
	}
	public override bool isInstantEffect()  {return true;}
}
