using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stays isVisible for 0.5 s after hiding. SkateListMenuController ignores taps meanwhile, so the
/// closing tap does not select a card behind it.
/// </summary>
public class BuySkatePopup : MonoBehaviour {
  public GameObject bg;
  public GameObject menuPanel;

  public Image CardImage;
  public Text ScoreText;
  public Text MoneyText;
  public float dtHidding;
  public bool isVisible;

  public void Show(SkateDataModel model)
  {
    this.CardImage.sprite = Resources.Load<Sprite>(model.imgUrl);
    this.MoneyText.text = "+" + model.moneyPercentModifier + "%";
    this.ScoreText.text = "+" + model.scorePercentModifier + "%";
    bg.SetActive(true);
    menuPanel.SetActive(true);
    menuPanel.GetComponent<Animation>().Play();
    this.isVisible = true;
    // A countdown left from an earlier Hide ends here, so it cannot clear isVisible while shown.
    dtHidding = 101;
  }

  public void HidePressed()
  {
    Hide ();
  }
  
  void Hide()
  {
    bg.SetActive(false);
    menuPanel.SetActive(false);

    dtHidding = 0.5f;
  }  
  
  // Use this for initialization
  void Start () {
    Hide();
  }
  
  // Update is called once per frame
  void Update () {
    // Values between 0 and 100 are a running countdown. 101 marks it finished, so the countdown
    // runs once per Hide.
    if (dtHidding > 0 && dtHidding < 100)
    {
      dtHidding -= Time.deltaTime;
      if (dtHidding <= 0)
      {
        dtHidding = 101;
        this.isVisible = false;
      }
    }
  }
}
