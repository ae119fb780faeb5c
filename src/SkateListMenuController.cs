/*
 * Builds the skate catalogue, creates one card per skate and turns screen taps into selecting or
 * buying a skate. Awake fills the list and restores the saved selection into StaticDataStore;
 * Start instantiates the cards and flags a one-time scroll centering for the first Update. Update
 * reads no taps while the buy popup is visible, and counts a press as a tap only if it stays
 * within 2 pixels. Picking an owned skate stores it in StaticDataStore; picking a locked but
 * buyable one opens the popup, and BuyApprove then buys the index remembered when it opened.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using SecureMe;

public class SkateListMenuController : MonoBehaviour {
  public List<SkateDataModel> skates;
  public List<GameObject> SkatePrefabs;
  public List<GameObject> skateViews;
  public int selectedSkateNum;

  public GameObject MenuItemPrefab;
  public ScrollRect scrollRect;

  protected Vector3 mouseStartPos;
  protected bool isMouseTap;
  private bool needToCentrate;
  private int willBuySkateNum;

  void Awake () {
    // List order is the index shared with SkatePrefabs and skateViews, so each skate's prefab must
    // sit at the same position.
    this.skates = new List<SkateDataModel>();
    
    SkateDataModel christmasSkate = new SkateDataModel();
    
    christmasSkate.price = 100;
    christmasSkate.minScore = 0;
    christmasSkate.SkateId = "ChristmasSkate2016";

    christmasSkate.imgUrl = "SkateCardImgs/card_christmas";
    // Ownership is read from saved data for each skate except Basic, which is set as always owned.
    christmasSkate.isAvailable = StaticDataStore.CheckSkateAvailable(christmasSkate.SkateId);
    christmasSkate.canBePurchased = true;
    
    christmasSkate.scorePercentModifier = 20;
    christmasSkate.moneyPercentModifier = 20;
    
    this.skates.Add(christmasSkate);
    
    SkateDataModel mySkate = new SkateDataModel();
    
    mySkate.price = 0;
    mySkate.SkateId = "Basic";
    
    mySkate.imgUrl = "SkateCardImgs/Cards_skate_1";
    mySkate.isAvailable = true;
    mySkate.canBePurchased = true;

    this.skates.Add(mySkate);
    
    SkateDataModel crystal = new SkateDataModel();
    
    crystal.price = 10000;
    crystal.minScore = 1000;
    crystal.SkateId = "Crystal";
    
    crystal.imgUrl = "SkateCardImgs/card_crystalboard";
    crystal.moneyPercentModifier = 30;
    crystal.scorePercentModifier = 15;
    
    crystal.isAvailable = StaticDataStore.CheckSkateAvailable(crystal.SkateId);
    // A locked skate becomes buyable only once the best score reaches minScore, here 1000.
    crystal.canBePurchased = crystal.minScore <= StaticDataStore.BestScore;
    this.skates.Add(crystal);
    
    SkateDataModel longboard = new SkateDataModel();
    
    longboard.price = 50000;
    longboard.minScore = 3000;
    longboard.SkateId = "Longboard";
    
    longboard.imgUrl = "SkateCardImgs/card_longbord";
    longboard.isAvailable = StaticDataStore.CheckSkateAvailable(longboard.SkateId);
    longboard.canBePurchased = longboard.minScore <= StaticDataStore.BestScore;
    
    longboard.scorePercentModifier = 100;
    longboard.moneyPercentModifier = 40;

    this.skates.Add(longboard);
    
    
    selectedSkateNum = loadSelectedSkate();
    // Set directly as well, because selectSkate writes StaticDataStore only when the skate is
    // owned.
    StaticDataStore.SelectedSkate = SkatePrefabs[selectedSkateNum];
    
    selectSkate(selectedSkateNum);
  }

  public int loadSelectedSkate(){
    for (int i = 0; i < this.skates.Count; i++){
      SkateDataModel model = this.skates[i];
      if(model.SkateId == StaticDataStore.SelectedSkateId){
        return i;
      }
    }
    // When no skate matches the saved id, index 1 is used, which is Basic in the order built in
    // Awake.
    return 1;
  }
	
  public void BuyApprove()
  {
    this.PurchaseSkate (willBuySkateNum);
  }

  void Start () {
    this.skateViews = new List<GameObject>();
    for (int i = 0; i < this.skates.Count; i++){
      SkateDataModel model = this.skates[i];
      GameObject menuItem = Object.Instantiate(MenuItemPrefab);
      bool selected = false;
      // Marks the restored selection so its card starts with the check shown.
      if(i == this.selectedSkateNum){
        selected = true;
      }

      menuItem.GetComponent<SkateMenuView>().selected = selected;
      menuItem.GetComponent<SkateMenuView>().model = model;
      
      menuItem.transform.parent = this.gameObject.transform;
      
      this.skateViews.Add(menuItem);
    }
    // Centering is left to the first Update rather than done here.
    this.needToCentrate = true;
  }

  void Update () {
    // No selection input is read while the purchase popup is visible.
    if(FindObjectOfType<BuySkatePopup>().isVisible)
      return;
    if (Input.GetMouseButtonDown(0))
    {
      mouseStartPos = Input.mousePosition;
      isMouseTap = true;
    }
    
    // A press that drifts more than 2 pixels from where it began is treated as a drag and will not
    // select on release.
    if (Input.GetMouseButton(0) && (Vector3.Magnitude(Input.mousePosition - mouseStartPos) > 2.0f))
    {
      isMouseTap = false;
    }
    
    if (Input.GetMouseButtonUp(0) && isMouseTap == true)
    {
      OnSelect();
    }
    
    if (needToCentrate)
    {
      centerOnSelectedSkate();
      needToCentrate = false;
    }
  }

  public void OnSelect()
  {
    PointerEventData cursor = new PointerEventData(EventSystem.current);
    cursor.position = Input.mousePosition;
    List<RaycastResult> objectsHit = new List<RaycastResult>();
    EventSystem.current.RaycastAll(cursor, objectsHit);
    
    bool found = false;
    GameObject obj = null;
    
    foreach(var go in objectsHit){
      obj = go.gameObject;
      // The first hit that carries a SkateMenuView and is not the background catcher wins; if none
      // does, obj keeps the last hit but found stays false.
      found = (obj.name != "BackgroundEventCatcher" && obj.GetComponent<SkateMenuView>());
      if (found){
        break;
      }
    }
    
    if (found)
    {
      // A card's position in skateViews equals its skate index, since Start added cards in skates
      // order.
      selectSkate(skateViews.IndexOf(obj));
    }
  }
  
  public void selectSkate(int skateNum)
  {
    // Owned skates are selected, locked but buyable ones open the popup, and locked unbuyable ones
    // are ignored.
    if (skates[skateNum].isAvailable)
    {
      // Skips the checkmark swap when no card exists at that index.
      if (skateViews.Count > skateNum)
      {
        skateViews[selectedSkateNum].GetComponent<SkateMenuView>().selected = false;
        selectedSkateNum = skateNum;
        skateViews[selectedSkateNum].GetComponent<SkateMenuView>().selected = true;
      }
      StaticDataStore.SelectedSkate = SkatePrefabs[skateNum];
      StaticDataStore.SelectedSkateId = skates[skateNum].SkateId;
      StaticDataStore.SelectedSkateModel = skates[skateNum];
    }
    else if (skates[skateNum].canBePurchased)
    {
      ShowPurchasePopup(skateNum);
    }
  }
  
  public void ShowPurchasePopup(int skateNum)
  {
    // Remembered so BuyApprove buys the skate the popup shows.
    willBuySkateNum = skateNum;
    FindObjectOfType<BuySkatePopup>().Show(skates[skateNum]);
  }

  
  public void PurchaseSkate(int skateNum)
  {
    // All conditions are checked again, so an owned, score-locked or unaffordable skate is left as
    // is; Crystal needs TotalMoney of at least 10000.
    if (skates[skateNum].canBePurchased && !skates[skateNum].isAvailable && skates[skateNum].price <= StaticDataStore.TotalMoney)
    {
      StaticDataStore.TotalMoney -= skates[skateNum].price;
      StaticDataStore.SavePurchasedSkate(skates[skateNum].SkateId);
      skates[skateNum].isAvailable = true;
      // The skate is marked owned first, so selectSkate takes its owned branch and stores it.
      selectSkate(skateNum);
      // Refreshes every card's tint and price button, which hides the bought card's button.
      UpdateAll();
      FindObjectOfType<TotalMoneyText>().UpdateValue();
      skateViews[skateNum].gameObject.GetComponent<UnityEngine.Animation>().Play("BuyCardAnim");
      Dictionary<string, object> customAnalytics = new Dictionary<string, object>();
      customAnalytics["PurchasedSkateId"] = skates[skateNum].SkateId;
      Analytics.CustomEvent("SkatePurchase", customAnalytics);
    }
  }
  
  private void UpdateAll()
  {
    for (int i = 0; i < this.skateViews.Count; i++){
      this.skateViews[i].GetComponent<SkateMenuView>().UpdateBuyButton();
    }
  }

  public void centerOnSelectedSkate()
  {
    // Spreads indices over 0 to 1; with four skates, index 1 gives 1 / 3, about 0.33.
    scrollRect.horizontalNormalizedPosition = selectedSkateNum / (skates.Count - 1f);
  }

}
