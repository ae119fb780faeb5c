/*
 * Timed shield effect. On apply it spawns the SkateShieldAbilityAnimator resource at the skate and
 * parents it there. Update counts a five-second timer down and sets shouldFinish once the timer
 * drops below zero. While active it refuses slow effects by name.
 */
using UnityEngine;

public class SkateShieldEffect : BaseEffect {

	
	float time = 5f;
	
	public override bool isInstantEffect()  {return false;}

	public override void WillApply(BaseStats stats)
	{
		base.WillApply (stats);
		
		//создаем эффекты
		var shieldAbility = (GameObject) Object.Instantiate(Resources.Load("SkateShieldAbilityAnimator"));
		shieldAbility.transform.position = stats.transform.position;
		shieldAbility.transform.parent = stats.transform;

	}
	public override void Update(float deltaTime) {
		base.Update(deltaTime);

		// The timer belongs to each instance, so the flag is set on the first update after more
		// than 5 s of accumulated deltaTime.
		time -= deltaTime;
		if (time < 0){
			this.shouldFinish = true;
		}
	}

	public override void Finished() {
		base.Finished ();
	}

	
	//NONcollide with other Effects
	public override bool shouldAddEffect(BaseEffect newEffect){
		if (newEffect.name.Equals (EffectFabric.LongSlowEffect) 
		    || newEffect.name.Equals (EffectFabric.SlowEffect)) {
			return false;
		}	
		return true;
	}

}
