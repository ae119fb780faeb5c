/*
 * Static entry point for adding and removing effects on the one skate's BaseStats, which it finds
 * with FindObjectOfType on first access and caches. ApplyEffect reuses an effect already
 * registered under that name or creates one through EffectFabric, and then passes it to AddEffect
 * either way.
 */
using UnityEngine;

public static class EffectsController  {
	
	private static BaseStats _SkateStats;

	public static BaseStats SkateStats{
		get{ if(_SkateStats == null){ 
				var skate = Object.FindObjectOfType<SkateScript>();
				Debug.Log(skate);
				_SkateStats = skate.Stats;
			}
			return _SkateStats;
		}
	}

	public static BaseEffect ApplyEffect(string name){

		BaseEffect effect = SkateStats.GetEffectByName(name);
		if(effect == null){
			effect = EffectFabric.GetEffect(name);
		}
		SkateStats.AddEffect(effect);
		return effect;
	}

	public static void FinishEffect(BaseEffect effect){
		SkateStats.RemoveEffect(effect);
	}
	
	public static void FinishEffect(string name){
		SkateStats.RemoveEffectByName(name);
	}
}
