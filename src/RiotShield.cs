/*
 * Damage modifier for a shielded soldier. Start raises the shield and, 0.16 seconds later, sets
 * the SoldierShoot fire rate to 2 and its burst to 1. ModifyDamage cuts a bullet's damage to 1
 * depending on which side the bullet comes from.
 */
using UnityEngine;

public class RiotShield : MonoBehaviour, IDamageModifier
{
    Entity _entity;
    bool _shieldUp;

	void Start ()
    {
        _entity = gameObject.GetComponent<Entity>();
        ShieldUp();

        LeanTween.delayedCall(gameObject, .16f, () => {
            gameObject.GetComponent<SoldierShoot>().FireRate = 2.0f;
            gameObject.GetComponent<SoldierShoot>().Burst = 1;
        });
	}
	
	void Update ()
    {
	
	}

    public void ShieldUp()
    {
        _shieldUp = true;
    }

    public void ShieldDown()
    {
    }

    public int ModifyDamage(int damage, Bullet bullet)
    {
        if (_shieldUp && bullet != null)
        {
			// When the child sprite's flipX is set, bullets at a lower x than the soldier are cut
			// to 1; otherwise bullets at a higher x are. Bullets at exactly the same x, or damage
			// with no Bullet, pass through unchanged.
			bool flip = gameObject.GetComponentInChildren<SpriteRenderer>().flipX;
			bool fromFront = ((bullet.gameObject.transform.position.x < gameObject.transform.position.x) && flip);
			bool fromBack = ((bullet.gameObject.transform.position.x > gameObject.transform.position.x) && !flip);

            if (fromFront || fromBack)
            {
                return (1);
            }
            else
            {
                return (damage);
            }
        }

        return (damage);
    }
}
