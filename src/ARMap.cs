/*
 * Keeps one scene-wide reference to a map object. The map stays hidden from Start until Show is
 * called. A Vuforia started callback records whether the map is ready to be shown, and the map can
 * destroy its serialized barrier objects.
 */
using UnityEngine;
using Vuforia;

public class ARMap : MonoBehaviour {

	// Instance
	internal static ARMap instance = null;

	void Awake () {
		instance = this;
	}

	void Start () {
		var vb = GameObject.FindObjectOfType(typeof(VuforiaBehaviour)) as VuforiaBehaviour;
		if (vb)
		{
			// ReadyToShow stays false until this callback fires, so it never becomes true if no
			// VuforiaBehaviour was found at Start.
			vb.RegisterVuforiaStartedCallback(OnVuforiaStarted);
		}
		// First hide it
		gameObject.SetActive (false);
	}

	private void OnDestroy () {
		instance = null;
		var vb = GameObject.FindObjectOfType(typeof(VuforiaBehaviour)) as VuforiaBehaviour;
		if (vb)
		{
			vb.UnregisterVuforiaStartedCallback(OnVuforiaStarted);
		}
	}

	[SerializeField]
	private GameObject[] barriers;

	public bool ReadyToShow { get { return _ready; } }
	private bool _ready = false;
	public void OnVuforiaStarted()
	{
		_ready = true;
	}

	public void Show() {
		Debug.Log ("Show map");
		gameObject.SetActive (true);
	}

	public void RemoveBarriers () {
		// It's supposed that all barriers will be remove
		if (barriers != null) {
			foreach (var barrier in barriers) {
				Destroy (barrier);
			}
		}
		else {
			Debug.LogError ("The barrier array is null!");
		}
	}
}
