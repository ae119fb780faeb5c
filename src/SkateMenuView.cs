/*
 * Draws one skate card: sprite, bonus percentages, a grey tint when not buyable and a price button
 * shown until the skate is owned. Setting selected toggles the check image at once, and the list
 * controller reruns UpdateBuyButton on every card after a purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkateMenuView : MonoBehaviour {
  public SkateDataModel model;
  public Image check;
  public Text ScoreModText;
  public Text MoneyModText;
  public Button priceButton; 
  
  public Text priceText;

  private bool _selected;

  public bool selected{
    get
    {
      return _selected;
    }
    set
    {
      _selected = value;
      this.UpdateCheck();
    }
  }

  public void UpdateCheck(){
    check.enabled = selected;
  }

  void Start () {

    Image mImage = this.gameObject.GetComponent<Image>();
    // A null or empty image path falls back to the basic card sprite.
    if(this.model.imgUrl != null && this.model.imgUrl != string.Empty){
      mImage.sprite = Resources.Load<Sprite>(this.model.imgUrl);
    }else{
      mImage.sprite = Resources.Load<Sprite>("SkateCardImgs/Cards_skate_1");
    }
    
    MoneyModText.text = "+" + this.model.moneyPercentModifier + "%";
    ScoreModText.text = "+" + this.model.scorePercentModifier + "%";

    this.UpdateBuyButton();
  }
  
  public void UpdateBuyButton()
  {
    if(!this.model.canBePurchased){
      this.gameObject.GetComponent<Image>().canvasRenderer.SetColor(
      new Color32(170, 170, 170, 255));
    }else{
      this.gameObject.GetComponent<Image>().canvasRenderer.SetColor( 
      new Color32(255, 255, 255, 255));
    }

    priceText.text = generatePriceString();
    priceButton.gameObject.SetActive(!this.model.isAvailable);
  }

  private string generatePriceString()
  {
    var result = string.Empty;

    // Shows the score still required while the best score is below minScore, else BUY, and the
    // coin line follows either way, such as "score: 1000" then "coins: 10000".
    if(this.model.minScore > StaticDataStore.BestScore){
      result += "score: " + this.model.minScore + "\n";
    }else{
      result += "BUY\n";
    }

    result += "coins: " + this.model.price + "\n";

    return result;
  }
  
  // Update is called once per frame
  void Update () {
    
  }
}
