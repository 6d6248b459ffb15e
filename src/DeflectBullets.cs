/*
 * When this object takes health damage, the hitting bullet is turned around: it now belongs to
 * this object, targets its original shooter, is rotated toward it, gains 1 HP, and has its
 * velocity reversed and scaled by 1.5.
 */
using UnityEngine;

public class DeflectBullets : MonoBehaviour {
	// Use this for initialization
	void Start () {
        gameObject.GetComponent<Entity>().EntityOnHealthDamage += new Entity.EntityDamageEvent(EntityOnHealthDamage);
	}

    private void Update() {
        
    }

    public void EntityOnHealthDamage(Bullet bullet) {
		GameObject prevSource = bullet.Source;
		// Swapping Source and Target sends the bullet back at whoever fired it.
		bullet.Source = gameObject;
		bullet.Target = prevSource;
		bullet.InitSource();

		float angle = GOMacros.getAngleTo(bullet.Source, bullet.Target);

		Quaternion quat = bullet.transform.localRotation;
		quat.eulerAngles = new Vector3(0f, 0f, angle);
		bullet.transform.localRotation = quat;

		bullet.HP += 1;

		CollisionControl2D cc = bullet.GetComponent<CollisionControl2D>();
		var velocity = cc.GetVelocity();
		// Example: velocity (4, 2) becomes (-6, -3).
		cc.setVelocityX(velocity.x * -1.5f);
		cc.setVelocityY(velocity.y * -1.5f);
	}
}
