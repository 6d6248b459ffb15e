/*
 * A rescue pickup. Start spawns a floating localized label over it and caches the
 * PowerUpScreenHandler on CanvasUI. On doPickup it untags itself, stops the base FixedUpdate,
 * zooms the camera onto itself, hides the label, opens the power-up popup for the collector, plays
 * Destroyed and counts an upgrade achievement.
 */
using UnityEngine;

public class PickUpSelection : PickUpBase {
	private bool _willUpdate;
	private PowerUpScreenHandler _powerHandler;
	private GameObject _alienText;
	// Use this for initialization
	void Start () {
		_willUpdate = true;
		_alienText = (GameObject) Instantiate (AssetManager.Instance.Load ("UI/InGame/FloatingText"), gameObject.transform.position + new Vector3(0f, 0f, 0f), new Quaternion());
		_alienText.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt("game_rescue"), -1f);
		_powerHandler = GameObject.Find("CanvasUI").GetComponent<PowerUpScreenHandler>();

		// Reading Renderer.material gives this renderer its own material instance, so disabling
		// instancing here leaves the shared material untouched.
		Material mat = gameObject.GetComponent<Renderer>().material;
		mat.enableInstancing = false;
		gameObject.GetComponent<Renderer>().material = mat;
	}
	void Update() {
	}

	void FixedUpdate() {
		if (_willUpdate) {
			base.FixedUpdate();
		}
	}

	protected override void doPickup(GameObject go) {
		gameObject.tag = "Untagged";
		// Clearing _willUpdate makes FixedUpdate skip the base logic from now on.
		_willUpdate = false;
		GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTarget>().ZoomCamera(4f, 0.33f, gameObject);
		_owner = go;
		AudioManager.Instance.PlayOneShot((AudioClip) AssetManager.Instance.Load("Audio/powerup"), 1f);
		GOMacros.SetVisible(_alienText, false);
		_powerHandler.ShowPopUp(_owner, false);
		gameObject.GetComponentInChildren<Animator>().Play("Destroyed");
		AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_UPGRADES, 1);

	}
}
