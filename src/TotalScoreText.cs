using UnityEngine;
using UnityEngine.UI;

public class TotalScoreText : MonoBehaviour {
  // Use this for initialization
  void Start () {
    this.UpdateValue();
  }
  
  public void UpdateValue(){
	// The int cast drops any fraction before display.
	this.gameObject.GetComponent<Text>().text = ((int)StaticDataStore.BestScore).ToString();
  }
  
  // Update is called once per frame
  void Update () {
  }
}
