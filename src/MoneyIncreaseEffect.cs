/*
 * Effect that adds increaseAmount, 1 by default, to its parent's money once when it is applied.
 */
using UnityEngine;

public class MoneyIncreaseEffect : BaseEffect{
	public int increaseAmount = 1;

	public MoneyIncreaseEffect(){}

	public override void WillApply(BaseStats stats)
	{
		base.WillApply(stats);
		this.parent.stats.money += this.increaseAmount;
		Debug.Log("MOOOOONEY");
	}
}
