/*
 * A single stat modifier: the Add methods store a flat amount plus an optional percentage scaled
 * from a source stat, and the getters return their sum. Apply registers the buff with the target's
 * BuffList, which calls UpdateDuration each frame and, once WillRemove is set, calls Destructor
 * and drops it. Expiry by time happens only for a positive Duration, so a buff applied with a
 * duration of zero or less lasts until ForceRemove is called.
 */
using UnityEngine;

public class BuffBase {

    public string DisplayText;
    public string GenericName;
    public int GenericBonus;
    public Sprite DisplayIcon;

    public float Duration;

    /// <summary>
    /// Seconds accumulated by UpdateDuration; it only advances while a BuffList is ticking this
    /// buff.
    /// </summary>
    protected float _curTime;

	//buff types
	protected float _percHealth, _flatHealth;
	protected float _percShield, _flatShield;
	protected float _percDamage, _flatDamage;
    protected float _percCooldown, _flatCooldown;
    protected float _percFireRate, _flatFireRate;
    protected float _percBulletSpeed, _flatBulletSpeed;

	public GameObject Source { get; set; }
	public GameObject Target { get; set; }
    public bool WillRemove { get; set; }

    /// <summary>
    /// Called by BuffList right before removing the buff, clearing the held object references.
    /// </summary>
    public void Destructor() {
        Source = null;
        Target = null;
        DisplayIcon = null;
    }

	//stat application for buffs/debuffs
	public void AddHealth(float flat, float perc = 0f, Entity src = null) {
		// Each Add call overwrites the stored values rather than adding to them, and the
		// percentage part is only set when a source is given; otherwise it keeps its previous
		// value, which starts at 0. Example: AddHealth(10, 0.2f, e) with max health 100 makes
		// Health() return 10 + 20 = 30.
		_flatHealth = flat;
		if (src == null) {
			return;
		}
		// The percentage is taken from the source's value at call time and is not refreshed if
		// that value later changes.
		_percHealth = perc * src.GetMaxHealth();
	}

	public float Health() {
		return _percHealth + _flatHealth;
	}

	public void AddShield(float flat, float perc = 0f, Entity src = null) {
		_flatShield = flat;
		if (src == null) {
			return;
		}
		_percShield = perc * src.GetMaxShield();
	}

	public float Shield() {
		return _percShield + _flatShield;
	}

	public void AddDamage(float flat, float perc = 0f, ShootBase src = null) {
		_flatDamage = flat;
		if (src == null) {
			return;
		}
		_percDamage = perc * src.Damage;
	}

	public float Damage() {
		return _percDamage + _flatDamage;
	}

	public void AddCooldown(float flat, float perc = 0f, ShootBase src = null) {
		_flatCooldown = flat;
		if (src == null) {
			return;
		}
		_percCooldown = perc * src.Cooldown;
	}

	public float Cooldown() {
		return _percCooldown + _flatCooldown;
	}

	public void AddFireRate(float flat, float perc = 0f, ShootBase src = null) {
		_flatFireRate = flat;
		if (src == null) {
			return;
		}
		_percFireRate = perc * src.FireRate;
	}

	public float FireRate() {
		return _percFireRate + _flatFireRate;
	}

	public void AddBulletSpeed(float flat, float perc = 0f, ShootBase src = null) {
		_flatBulletSpeed = flat;
		if (src == null) {
			return;
		}
		_percBulletSpeed = perc * src.BulletSpeed;
	}

	public float BulletSpeed() {
		return _percBulletSpeed + _flatBulletSpeed;
	}

	public void Apply(GameObject source, GameObject target, float duration) {
		Source = source;
		Target = target;
		Duration = duration;

		// Without a BuffList on the target the buff is never stored or timed, but onApply still
		// runs.
		BuffList list = Target.GetComponent<BuffList>();
		if (list != null) {
			list.AddBuff(this);
		}

		onApply();
	}

	protected virtual void onApply() {

	}

    protected virtual void onRemove() {

    }

    /// <summary>
    /// Shares the WillRemove guard with UpdateDuration, so onRemove runs at most once whichever
    /// path ends the buff.
    /// </summary>
    public void ForceRemove() {
        if (WillRemove == false) {
            onRemove();
            WillRemove = true;
        }
    }

    public void UpdateDuration() {
        _curTime += Time.deltaTime;

        // Example: with Duration 2 the buff is flagged on the first frame where accumulated time
        // reaches 2; with Duration -1 it is never flagged here.
        if (Duration > 0f) {
            if (_curTime >= Duration) {
                if (WillRemove == false) {
                    onRemove();
                    WillRemove = true;
                }
            }
        }
    }
}
