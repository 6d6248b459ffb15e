/*
 * Limited-ammo powerup whose untimed buff adds -99 to the BuffList's TotalCooldown until Ammo runs
 * out, then the buff is flagged for removal and the component destroys itself. A second copy on
 * the same object adds its Ammo to the existing one and removes itself.
 */
using UnityEngine;

[RequireComponent(typeof(BuffList))]
public class RapidFireBuff : MonoBehaviour {
	public int Ammo = 10;

	BuffBase _cdBuff;

	void Awake() {
		bool didFound = false;
		// GetComponents includes this instance too, so only another copy counts as a match.
		foreach (RapidFireBuff item in gameObject.GetComponents<RapidFireBuff>()) {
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
		_cdBuff = new BuffBase();
		_cdBuff.AddCooldown(-99f);
		// Duration -1 keeps the buff, and its -99 cooldown, active until ForceRemove.
		_cdBuff.Apply(gameObject, gameObject, -1f);
		_cdBuff.DisplayText = "x" + Ammo.ToString();
		_cdBuff.DisplayIcon = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_rapid");

        gameObject.GetComponent<Entity>().EntityOnHealthDamage += new Entity.EntityDamageEvent(EntityOnHealthDamage);
	}

	// Update is called once per frame
	void Update() {
		// The label shows the remaining ammo, e.g. "x3".
		_cdBuff.DisplayText = "x" + Ammo.ToString();
	}

	public void EntityOnHealthDamage(Bullet bullet) {

	}

	public void DidConsumeAmmo() {
		--Ammo;
		if (Ammo <= 0) {
			_cdBuff.ForceRemove();
			_cdBuff.Duration = 0f;
			Destroy(this);
		}
	}
}
