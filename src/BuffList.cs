/*
 * Keeps the active buffs of one object and ticks them every frame: timers advance first, then
 * flagged buffs are destroyed and dropped. The Total methods sum one stat across all buffs for
 * other code to read; health and shield contributions are divided by each buff's Duration, the
 * other stats are summed directly. It also builds display text from the buffs and finds a buff by
 * its generic name.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffList : MonoBehaviour {

    /// <summary>
    /// Created in Awake, so AddBuff and the Total methods need Awake to have run first.
    /// </summary>
    public List<BuffBase> _list;

    private void Awake() {
		_list = new List<BuffBase>();
    }

	// Use this for initialization
	void Start () {
		
	}

	public void AddBuff(BuffBase buff) {
		_list.Add(buff);
	}

    private void updateBuffs() {
        if (_list == null) {
            return;
        }
        //update duration with time
		foreach (BuffBase b in _list) {
            b.UpdateDuration();
        }

        //remove buffs that are removing
		for (int i = 0; i < _list.Count; ) {
            if (_list[i].WillRemove == true) {
                _list[i].Destructor();
                _list.RemoveAt(i);
            }
            else {
                ++i;
            }
        }
    }  

    private void Update() {
        updateBuffs();
    }

    public string GetBuffsString() {
        string result = "";

        foreach (BuffBase b in _list) {
            // Each buff adds its text plus a newline; two buffs "a" and "b" give "a\nb\n", and a
            // null DisplayText adds an empty line.
            result += b.DisplayText + "\n";
        }

        return result;
    }

    public BuffBase GetBuffWithGenericName(string name) {
        // Returns the first match in insertion order, or null if none matches.
        foreach (BuffBase b in _list) {
            if (b.GenericName == name) {
                return b;
            }
        }

        return null;
    }

	public float TotalHealth() {
		float result = 0f;
		// Loops over a copy so null entries can be removed from _list during the loop.
		foreach (BuffBase b in _list.ToArray()) {
            if (b != null) {
                // Example: a buff with Health() 10 and Duration 2 contributes 5.
                result += b.Health() / b.Duration;
            }
            else {
                _list.Remove(b);
            }
		}

		return result;
	}

	public float TotalShield() {
		float result = 0f;
		foreach (BuffBase b in _list.ToArray()) {
            if (b != null) {
                result += b.Shield() / b.Duration;
            }
            else {
                _list.Remove(b);
            }
		}

		return result;
    }

	public float TotalDamage() {
		float result = 0f;
		foreach (BuffBase b in _list.ToArray()) {
            if (b != null) {
                // Unlike health and shield, the damage value is not divided by Duration.
                result += b.Damage();
            }
            else {
                _list.Remove(b);
            }
		}

		return result;
    }

	public float TotalCooldown() {
		float result = 0f;
		foreach (BuffBase b in _list.ToArray()) {
            if (b != null) {
                result += b.Cooldown();
            }
            else {
                _list.Remove(b);
            }
        }

		return result;
    }

	public float TotalFireRate() {
		float result = 0f;
		foreach (BuffBase b in _list.ToArray()) {
            if (b != null) {
                result += b.FireRate();
            }
            else {
                _list.Remove(b);
            }
        }

		return result;
	}

	public float TotalBulletSpeed() {
		float result = 0f;
		foreach (BuffBase b in _list.ToArray()) {
			if (b != null) {
				result += b.BulletSpeed();
			}
			else {
				_list.Remove(b);
			}
		}

		return result;
	}
}
