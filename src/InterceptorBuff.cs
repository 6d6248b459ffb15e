/*
 * Limited-ammo powerup that turns on bullet interception and adds 4 to bullet speed on this
 * object's ShootBase, restoring both saved values once its ammo runs out. A second copy added to
 * the same object merges its Ammo into the existing one and destroys itself. An untimed BuffBase
 * serves as the on-screen entry, showing the remaining ammo.
 */
using UnityEngine;

[RequireComponent(typeof(BuffList))]
public class InterceptorBuff : MonoBehaviour {
	bool WasIntercept;
	public int Ammo = 10;
	float PrevBulletSpeed;

	BuffBase _cdBuff;

	void Awake() {
		bool didFound = false;
		// GetComponents also returns this instance, hence the check; Ammo goes to the first other
		// copy found.
		foreach (InterceptorBuff item in gameObject.GetComponents<InterceptorBuff>()) {
			if (item != this) {
				item.Ammo += Ammo;
				didFound = true;
				break;
			}
		}
		
		if (didFound == true) {
			Destroy(this);
		}
	}

	// Use this for initialization
	void Start() {
		// The original values are saved before being changed so DidConsumeAmmo can restore them.
		WasIntercept = gameObject.GetComponent<ShootBase>().BulletIntercept;
		PrevBulletSpeed = gameObject.GetComponent<ShootBase>().BulletSpeed;
		gameObject.GetComponent<ShootBase>().BulletIntercept = true;
		gameObject.GetComponent<ShootBase>().BulletSpeed += 4f;

		_cdBuff = new BuffBase();
		// Duration -1 means UpdateDuration never expires this buff; only ForceRemove in
		// DidConsumeAmmo ends it.
		_cdBuff.Apply(gameObject, gameObject, -1f);
		_cdBuff.DisplayText = "x" + Ammo.ToString();
		_cdBuff.DisplayIcon = AssetManager.Instance.Load("Sprites/Powerups/asset_interceptor") as Sprite;

        gameObject.GetComponent<Entity>().EntityOnHealthDamage += new Entity.EntityDamageEvent(EntityOnHealthDamage);
	}

	// Update is called once per frame
	void Update() {
		// Refreshed every frame so the label tracks Ammo, e.g. "x7".
		_cdBuff.DisplayText = "x" + Ammo.ToString();
	}

	public void EntityOnHealthDamage(Bullet bullet) {

	}

	public void DidConsumeAmmo() {
		// At zero or below, the saved settings are restored, the display buff is flagged for
		// BuffList to remove, and the component destroys itself.
		--Ammo;
		if (Ammo <= 0) {
			gameObject.GetComponent<ShootBase>().BulletIntercept = WasIntercept;
			gameObject.GetComponent<ShootBase>().BulletSpeed = PrevBulletSpeed;
			_cdBuff.ForceRemove();
			_cdBuff.Duration = 0f;
			Destroy(this);
		}
	}
}
