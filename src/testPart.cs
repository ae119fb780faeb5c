using UnityEngine;

public class testPart : MonoBehaviour {

	public GameObject part;

	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}
}
