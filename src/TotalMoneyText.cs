using UnityEngine;
using UnityEngine.UI;

public class TotalMoneyText : MonoBehaviour {
  // Use this for initialization
  void Start () {
    this.UpdateValue();
  }

  public void UpdateValue(){
    // The int cast drops any fraction, so 12.9 shows as "12".
    this.gameObject.GetComponent<Text>().text = ((int)StaticDataStore.TotalMoney).ToString();
  }
  
  // Update is called once per frame
  void Update () {
  }
}
