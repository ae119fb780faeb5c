/*
 * Plain data for one skate card: price, score gate, ownership, purchasability, sprite path and the
 * percent bonuses the cards display.
 */
using UnityEngine;

public class SkateDataModel {
  public string SkateId;
  public int price;
  public int minScore;
  public bool isAvailable;
  
  public bool canBePurchased;
  
  public string imgUrl;
  
  public float scorePercentModifier;
  public float moneyPercentModifier;

  public SkateDataModel(){
    
  }
  
  void Start () {
    
  }
  
  void Update () {
    
  }
}
