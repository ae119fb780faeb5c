using UnityEngine;

/// <summary>
/// Puts the board chosen in the shop at the start point. Awake, not Start, so that the board is there
/// when TrainingManager.Start looks for it.
/// </summary>
public class GameInitializer : MonoBehaviour {

	public Transform SkateStartPoint;

	void Awake () {
		Instantiate(StaticDataStore.SelectedSkate, SkateStartPoint.position, SkateStartPoint.rotation);
	}
}
