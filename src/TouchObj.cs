using UnityEngine;

public class TouchObj : MonoBehaviour {

	public Transform touchModel;

	//to link with touch
	public int touchId = -1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy()
	{
		if(touchModel != null){
			Destroy(touchModel.gameObject);
		}
	}
}
