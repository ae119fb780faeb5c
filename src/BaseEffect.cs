/*
 * Effect base used by BaseStats: by default an effect is instant, so it acts in WillApply,
 * finishes at once and vetoes no newcomer.
 */
using UnityEngine;

public abstract class BaseEffect {
  public BaseStats parent;
  public string name;
  public int EffectCount;
  public bool shouldFinish;
 public virtual void WillApply(BaseStats stats){
  }

  public virtual bool isInstantEffect(){
    return true;
  }
  
  public virtual void Update(float deltaTime){
  }
  
  public virtual void Finished(){
  }

  public virtual bool shouldAddEffect(BaseEffect newEffect){
    return true;
  }

}
