/*
 * Runs a one-time tutorial as a four-step state machine. It freezes time and shows Training1 until
 * Space is pressed or two fingers touch after a one-second real-time wait. It then lets the game
 * run until the skate passes z = 200, and freezes again with Training2 until every touch lifts.
 * Finally it restores the time scale and removes itself.
 */
using UnityEngine;

public class TrainingManager : MonoBehaviour {
	
	int trainingState;
	private SkateScript skate;
	private float prevTimeScale;
	public GameObject Training1;
	public GameObject Training2;
	private float startWait;

	void Start () {
		skate = FindObjectOfType<SkateScript>();

		startWait = 1;

		// This saved scale is overwritten in state 2, so state 3 restores the scale in effect when
		// the skate passes z = 200.
		prevTimeScale = Time.timeScale;
		Time.timeScale = 0;

		trainingState = 1;
		Training1.SetActive(true);
		Training2.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
		//1 state

		if (trainingState == 1) {
			//если тач-скрин или "ТАК"
			if((Input.touchCount >=2 && startWait <= 0) || (Input.GetKey(KeyCode.Space))) {
				Time.timeScale = 1;
				trainingState = 2;
				Training1.SetActive(false);
			}

			// unscaledDeltaTime is needed because timeScale is 0 here and scaled deltaTime would
			// not advance; Space skips the wait.
			startWait -= Time.unscaledDeltaTime;
		}

		// 2 state
		if (trainingState == 2) {
			// The states are checked one after another in the same Update, so a transition falls
			// straight into the next state's check in that same frame.
			if(skate.transform.position.z > 200f) {
				prevTimeScale = Time.timeScale;
				Time.timeScale = 0;
				trainingState = 3;
				Training2.SetActive(true);
			}
		}

		//3 state
		if (trainingState == 3) {
			if(Input.touchCount == 0) {
				Time.timeScale = prevTimeScale;
				trainingState = 4;
				Training2.SetActive(false);
			}
		}

		if (trainingState == 4) {
			// Destroy(this) removes only this component; both training objects are already
			// inactive by now.
			Destroy(this);
		}
	}
}
