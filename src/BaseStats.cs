using UnityEngine;
using System.Collections.Generic;

public class BaseStats : MonoBehaviour {
  public NewStats stats = new NewStats();
  
  public List<BaseEffect> EffectList;
  protected List<BaseEffect> toRemove;

  
  /// <summary>
  /// Default stats, plus empty effect lists so the first AddEffect has lists to use.
  /// </summary>
  private BaseStats(){
    stats.speed = 30;
    stats.acceleration = 9f;
    stats.maxSpeed = 130;
    stats.money = 0;
    stats.moneyIncome = 1;
    stats.points = 0;
    stats.pointsIncome = 1.0f;
    stats.isPenetrationAvailable = false;
    stats.skateDirection = Vector3.zero;
    stats.isAlive = true;
    stats.strafeSpeed = 4;
    stats.energy = 0;
    stats.maxEnergy = 1;
    EffectList = new List<BaseEffect>();
    toRemove = new List<BaseEffect>();
  }
  
  void UpdateStats(float deltaTime)
  {
    // Finished effects are collected first and removed after the loop, because EffectList cannot
    // change while it is enumerated.
    foreach(var effect in EffectList){
      effect.Update(deltaTime);
      if(effect.shouldFinish){
        toRemove.Add(effect);
      }
    }
    
    foreach(var effect in toRemove){
      RemoveEffect(effect);
    }
    toRemove.Clear();
    
  }

  /// <summary>
  /// A new effect is refused if any active effect vetoes it.
  /// </summary>
  public bool tryAddEffect(BaseEffect effect){
    bool res = true;
    foreach(var ef in EffectList){
      bool tryAdd = ef.shouldAddEffect(effect);
      if(!tryAdd){
        res = false;
      }
    }
    return res;
  }
  /// <summary>
  /// parent is set before the veto check and WillApply, so both can reach parent.stats. Instant
  /// effects call Finished at once and are never stored. The first add sets EffectCount to 1, and
  /// re-adding the same instance raises it instead of listing it twice.
  /// </summary>
  public void AddEffect(BaseEffect effect){
    effect.parent = this;
    if(tryAddEffect(effect)){
      effect.WillApply(this);
    
      if(!effect.isInstantEffect()){
        if(EffectList.Contains(effect)){
          effect.EffectCount++;
        }else{

          effect.EffectCount = 1;
          EffectList.Add(effect);
        }
      }else{
        effect.Finished();
      }
    }
  }
  
  /// <summary>
  /// The effect leaves the list, and Finished runs, only when EffectCount drops to 0 or below.
  /// </summary>
  public void RemoveEffect(BaseEffect effect){
    effect.EffectCount--;
    if(effect.EffectCount <= 0){
      EffectList.Remove(effect);
      effect.Finished();
    }
  }

  public void RemoveEffectByName(string name)
  {
    var effect = GetEffectByName(name);
    if (effect != null)
    {
      RemoveEffect(effect);
    }
  }

  /// <summary>
  /// Returns the first match by name, or null.
  /// </summary>
  public BaseEffect GetEffectByName(string name)
  {
    foreach (var effect in EffectList)
    {
      if (effect.name == name)
      {
        return effect;
      }
    }
    return null;
  }

  // Use this for initialization
  void Start () {
    
  }

  // Update is called once per frame
  void Update () {
    UpdateStats(Time.deltaTime);
  }
}
