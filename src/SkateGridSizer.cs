/*
 * Once at start, sets each grid cell to this object's height minus TopPadding, with the width
 * taken from that height by a fixed aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkateGridSizer : MonoBehaviour {

  public float TopPadding;

  public float AspectRatioValue = 0.6868f;
  // Use this for initialization
  void Start () {
    GridLayoutGroup gridGroup = this.gameObject.GetComponent<GridLayoutGroup>();

    RectTransform scrollSelfTransform = this.GetComponent<RectTransform>();
    float height = scrollSelfTransform.rect.height - TopPadding;
    // A 400-unit height with no padding gives cells about 274.7 units wide.
    float width = height * AspectRatioValue;
    gridGroup.cellSize = new Vector2(width, height);
    
  }
  
  // Update is called once per frame
  void Update () {
    
  }
}
