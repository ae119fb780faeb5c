/*
 * Lasting effect that, when applied, spawns the SkateShieldAbilityAnimator resource at the skate
 * and parents it there. It refuses slow effects by name. Unlike SkateShieldEffect it has no timer,
 * so its Update and Finished only defer to BaseEffect.
 */
using UnityEngine;

public class SkateDashEffect : BaseEffect {


	public override bool isInstantEffect()  {return false;}

	public override void WillApply(BaseStats stats)
	{
		base.WillApply (stats);
		
		//создаем эффекты
		var shieldAbility = (GameObject) Object.Instantiate(Resources.Load("SkateShieldAbilityAnimator"));
		// The position is set before parenting, so the spawned object starts with zero offset from
		// the skate.
		shieldAbility.transform.position = stats.transform.position;
		shieldAbility.transform.parent = stats.transform;

	}
	public override void Update(float deltaTime) {
		base.Update(deltaTime);

	}

	public override void Finished() {
		base.Finished ();
	}


	//NONcollide with other Effects
	public override bool shouldAddEffect(BaseEffect newEffect){
		// Refuses effects named LongSlowEffect or SlowEffect and accepts every other name.
		if (newEffect.name.Equals (EffectFabric.LongSlowEffect) 
			|| newEffect.name.Equals (EffectFabric.SlowEffect)) {
				return false;
		}	
		return true;
	}
}
