/*
 * Lasting effect that sets pointsIncome to pointsMult on every update and sets it back to 1 when
 * it finishes.
 */
using UnityEngine;

public class TriggeredMultScore : BaseEffect {

	public float pointsMult = 1;

	public override bool isInstantEffect()  {return false;}

	public override void WillApply(BaseStats stats)
	{
		// Raising a zero count to 1 before base.WillApply means the base logic never sees a zero
		// count.
		if(this.EffectCount == 0)
		{
			this.EffectCount = 1;
		}
		base.WillApply (stats);
	}

	public override void Update (float deltaTime)
	{
			base.Update (deltaTime);
		parent.stats.pointsIncome = pointsMult;

	}

	public override void Finished ()
	{
		// The reset is to 1, not to the value from before the effect.
		parent.stats.pointsIncome = 1;
		base.Finished ();
	}
}
