/*
 * Keeps the listed Cutables uncuttable until something enters this trigger, which sets them to
 * _activate. Leaving sets the opposite when _bothWays is on, and _oneShot destroys the trigger
 * after its first entry.
 */
using UnityEngine;

public class CutableActivation : MonoBehaviour {
	[SerializeField] Cutable[] _cutableObjects;
	[SerializeField] bool _oneShot;
	[SerializeField] bool _activate = true;
	[SerializeField] bool _bothWays = true;

	void Awake () {
		ToggleCutable(false);
	}

	void OnTriggerEnter (Collider other) {
		ToggleCutable (_activate);
		if (_oneShot) {
			Destroy (gameObject);
		}
	}

	public void ToggleCutable(bool active){
		for (int i = 0; i < _cutableObjects.Length; i++) {
			if (_cutableObjects[i]) {
				_cutableObjects[i].canBeCut = active;
			}
		}
	}

	void OnTriggerExit(Collider other){
		if (_bothWays) {
			ToggleCutable (!_activate);
		}
	}
}
