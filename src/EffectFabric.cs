/*
 * Turns an effect name into a newly built effect, setting its name and, for money, energy and slow
 * effects, its amount or multiplier. Each call constructs a new instance, so BaseStats.AddEffect
 * raises EffectCount only when a caller adds the same object again.
 */
using UnityEngine;

public class EffectFabric {
  public const string MoneyIncrease = "SmallAmount";
  public const string SilverIncrease = "SilverAmount";
  public const string GoldIncrease = "GoldAmount";
  public const string SlowEffect = "SlowEffect";
  public const string LongSlowEffect = "LongSlow";
  public const string ScoreMultEffect = "ScoreMult";
  public const string DieEffect = "DieEffect";
  public const string EnergyIncrease = "EnrgyAddEffect";
  public const string SkateShieldEffect = "SkateShieldEffect";
  public const string SkateDashEffect = "SkateDashEffect";

  /// <summary>
  /// The name is copied onto the effect so BaseStats.GetEffectByName, which compares effect.name,
  /// can find it later.
  /// </summary>
  public static BaseEffect GetEffect(string name){
    switch (name)
    {
      case EffectFabric.MoneyIncrease:
        return new MoneyIncreaseEffect {increaseAmount = 1, name = name};
      case EffectFabric.SilverIncrease:
        return new MoneyIncreaseEffect {increaseAmount = 3, name = name};
      case EffectFabric.GoldIncrease:
        return new MoneyIncreaseEffect {increaseAmount = 5, name = name};
      case EffectFabric.SlowEffect:
        return new InstantSpeedChangeEffect { speedMultiplier = 0.4f, name = name};
      case EffectFabric.LongSlowEffect:
        return new TriggeredSlowEffect {name = name};
      case EffectFabric.ScoreMultEffect:
        return new TriggeredMultScore {name = name};
      case EffectFabric.DieEffect:
        return new instantKillEffect { name = name};
      case EffectFabric.EnergyIncrease:
        return new EnergyIncreaseEffect{increaseAmount = 1, name = name};
      case EffectFabric.SkateShieldEffect:
        return new SkateShieldEffect{name = name};
      case EffectFabric.SkateDashEffect:
        return new SkateDashEffect{name = name};
    }
    // Any name matching no constant, null included, falls through the switch and throws rather
    // than returning null.
    throw new UnityException("Effect not found: " + name); 
  }
}
