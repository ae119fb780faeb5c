/*
 * Multiplies the parent's speed once on apply; 0.4 turns speed 30 into 12.
 */
using UnityEngine;

public class InstantSpeedChangeEffect : BaseEffect {
  public float speedMultiplier = 1;
  public override void WillApply(BaseStats stats){
    base.WillApply(stats);
    this.parent.stats.speed *= this.speedMultiplier;
  }
}
