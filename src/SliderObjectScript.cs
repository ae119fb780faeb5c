using UnityEngine;

/// <summary>
/// A rail: SlidingPhysicsState pulls the board down to BottomPosition while it grinds.
/// </summary>
public class SliderObjectScript : MonoBehaviour {

	public Transform BottomPosition;
}
