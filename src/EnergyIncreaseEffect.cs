/*
 * Adds increaseAmount to the parent's energy on apply, then finishes at once as an instant effect.
 */
using UnityEngine;

public class EnergyIncreaseEffect : BaseEffect {
  public int increaseAmount = 1;
  public override void WillApply(BaseStats stats){
    base.WillApply(stats);
    this.parent.stats.energy += increaseAmount;
    Debug.Log("ENEEEEEERGY!");
  }
}
