/*
 * Destroys its GameObject once `defaultDelay` seconds pass after each enable, and `ResetTimer`
 * restarts the countdown with a new delay.
 */
using UnityEngine;

public class SelfDestroyObject : MonoBehaviour {
	bool timerEnabled;
	float timer;

	public float defaultDelay = 1f;


	private void OnEnable () {
		ResetTimer(defaultDelay);
	}
	
	
	private void Update () {
		if (timerEnabled && Time.time >= timer) {
			timerEnabled = false;
            Destroy(this.gameObject);
		}
	}

	public void ResetTimer (float delay) {
		timer = Time.time + delay;
		timerEnabled = true;
	}
}
