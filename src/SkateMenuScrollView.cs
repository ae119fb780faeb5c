using UnityEngine;
using UnityEngine.UI;

public class SkateMenuScrollView : MonoBehaviour {

  // Use this for initialization
  void Start () {
    // Starts at the left edge. SkateListMenuController recenters on the selected board in its
    // first Update.
    this.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
  }
  
  // Update is called once per frame
  void Update () {
    
  }
}
