using UnityEngine;

public class parentSacte : MonoBehaviour {

	public SkateScript skate;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	}

	public void jmp()
	{
	}
}
