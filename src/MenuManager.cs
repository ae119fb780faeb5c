using UnityEngine;

public class MenuManager : MonoBehaviour {
  
  public GameObject loadingPanel;

  // Use this for initialization
  void Start () {
    
  }
  
  // Update is called once per frame
  void Update () {
    
  }


  /// <summary>
  /// The loading panel is shown first because LoadScene by build index 1 holds the frame.
  /// </summary>
  public void LoadLevel()
  {
    this.loadingPanel.SetActive(true);
    UnityEngine.SceneManagement.SceneManager.LoadScene(1);
  }
}
