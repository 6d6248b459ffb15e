/*
 * Limited-ammo powerup that adds 15 to the ShootBase's BulletHoming and restores the saved homing
 * value once Ammo reaches zero. A duplicate on the same object merges its Ammo into the existing
 * copy and destroys itself. An untimed BuffBase shows the remaining ammo and is flagged for
 * removal at the end.
 */
using UnityEngine;

[RequireComponent(typeof(BuffList))]
public class SeekerBuff : MonoBehaviour {
	float WasHoming;
	public int Ammo = 10;
	float PrevBulletLife;

	BuffBase _cdBuff;

	void Awake() {
		bool didFound = false;
		// This instance is in the result as well, so it is skipped when looking for a copy.
		foreach (SeekerBuff item in gameObject.GetComponents<SeekerBuff>()) {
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
		// Saved before the += below so the original homing value can be put back.
		WasHoming = gameObject.GetComponent<ShootBase>().BulletHoming;
		PrevBulletLife = gameObject.GetComponent<ShootBase>().BulletLife;
		gameObject.GetComponent<ShootBase>().BulletHoming += 15f;

		_cdBuff = new BuffBase();
		// With Duration -1 this buff never times out; DidConsumeAmmo's ForceRemove is what ends
		// it.
		_cdBuff.Apply(gameObject, gameObject, -1f);
		_cdBuff.DisplayText = "x" + Ammo.ToString();
		_cdBuff.DisplayIcon = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_seeker");

        gameObject.GetComponent<Entity>().EntityOnHealthDamage += new Entity.EntityDamageEvent(EntityOnHealthDamage);
	}

	// Update is called once per frame
	void Update() {
		_cdBuff.DisplayText = "x" + Ammo.ToString();
	}

	public void EntityOnHealthDamage(Bullet bullet) {

	}

	public void DidConsumeAmmo() {
		--Ammo;
		if (Ammo <= 0) {
			// Only homing is restored here; the speed and interception settings are not touched by
			// this component.
			gameObject.GetComponent<ShootBase>().BulletHoming = WasHoming;
			_cdBuff.ForceRemove();
			_cdBuff.Duration = 0f;
			Destroy(this);
		}
	}
}
