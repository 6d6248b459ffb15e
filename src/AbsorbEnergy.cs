/*
 * Each time this object takes health damage, a 2-second buff adding -0.5 to its BuffList's
 * TotalCooldown is applied, so hits within that window stack.
 */
using UnityEngine;

[RequireComponent(typeof(BuffList))]
public class AbsorbEnergy : MonoBehaviour {
	private void Awake() {
		
	}

	// Use this for initialization
	void Start () {
		gameObject.GetComponent<Entity>().EntityOnHealthDamage += new Entity.EntityDamageEvent(EntityOnHealthDamage);
	}

	private void Update() {
		
	}

	public void EntityOnHealthDamage(Bullet bullet) {
		BuffBase abEn = new BuffBase();
		// Example: three hits within two seconds give TotalCooldown -1.5 until each buff's own
		// timer expires.
		abEn.AddCooldown(-0.5f);
		abEn.Apply(gameObject, gameObject, 2f);
	}

}
