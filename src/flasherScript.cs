/*
 * Cycles through the lights array, turning the current light off and the next one on every
 * timeForLight seconds, and wraps back to the first.
 */
using UnityEngine;

public class flasherScript : MonoBehaviour {

	public Light[] lights;
	public float timeForLight;
	private float currentTime;
	private int currentLightIndex;
	
	void Start () {
		currentTime = 0;
		currentLightIndex = 0;
	}
	
	void Update () {
		currentTime += Time.deltaTime;
		
		if (currentTime >= timeForLight)
		{
			currentTime = 0;
	
			// With a single light, the same light is turned off and then on again, so it stays
			// lit.
			lights[currentLightIndex].enabled = false;
			getNextLight().enabled = true;
		}
		
		
	}
	private Light getNextLight()
	{
		if (lights.Length == 0) return null;
		currentLightIndex ++;
		// Example: with 3 lights the index goes 0, 1, 2, 0.
		if (currentLightIndex >= lights.Length) currentLightIndex = 0;
		
		return lights[currentLightIndex];
	}
}
