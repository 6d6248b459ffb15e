/*
 * Runs the boss fight as a sequence of phases keyed to remaining health. Each health-damage event
 * checks the current phase's threshold. Crossing it bumps Phase, raises the force field and
 * switches weapons and movement flags, usually starting the next weapon after a 2-second delay. In
 * phase 1, any hit also turns the sprite toward the side the bullet came from. On death it lowers
 * the Armature child and stops itself.
 */
using UnityEngine;

// Phases
public class MechBossPhases : MonoBehaviour
{
    /// <summary>
    /// Set to 1 in Awake, then only increased, up to 6.
    /// </summary>
    public int Phase;

    private Entity _entity;
    private BossForceField _forcefield;
    private MechBossMovement _movement;
    private MechBossTrackingShot _guns;
    private MechBossRockets _missiles;
    private MechBossVMissiles _vMissiles;

    void Awake()
    {
        Phase = 1;
        _entity = this.gameObject.GetComponent<Entity>();
        _forcefield = this.gameObject.GetComponent<BossForceField>();
        _movement = this.gameObject.GetComponent<MechBossMovement>();
        _guns = this.gameObject.GetComponent<MechBossTrackingShot>();
        _missiles = this.gameObject.GetComponent<MechBossRockets>();
        _vMissiles = this.gameObject.GetComponent<MechBossVMissiles>();

        // The death-drop component is added at runtime.
        this.gameObject.AddComponent<BossDeathDrops>();
    }

    void Start()
    {
        // Damage
        this.gameObject.GetComponent<Entity>().EntityOnHealthDamage += new Entity.EntityDamageEvent(EntityOnHealthDamage);
        this.gameObject.GetComponent<Entity>().EntityOnShieldDamage += new Entity.EntityDamageEvent(EntityOnShieldDamage);

        // Death
        this.gameObject.GetComponent<Entity>().EntityOnDeath += new Entity.EntityDamageEvent(EntityOnDeath);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void EntityOnHealthDamage(Bullet bullet)
    {
        // Hit from either left or right
        if(Phase == 1)
        {
            // The angle is converted from degrees. A negative cosine means the bullet is to the
            // left, so the sprite flips to face it.
            float angle = Mathf.Deg2Rad * this.gameObject.getAngleTo(bullet.gameObject);
            this.gameObject.GetComponent<SpriteRenderer>().flipX = Mathf.Sign(Mathf.Cos(angle)) < 0;
        }

        // Thresholds are roughly 87%, 73%, 53%, 33% and 20% health. The checks run in order
        // against the updated Phase, so one large hit can pass several at once: health falling
        // from 0.9 to 0.7 moves phase 1 to 3 in one call.
        if (Phase == 1 && _entity.GetPercHealth() <= 0.8666667f)
        {
            Phase++;
            _forcefield.Activate(true);
            _guns.Activate(false);
            _movement.RunX = true;
            _movement.FollowX = false;
            // The Phase check stops the delayed start if the fight has moved on within the 2 s.
            LeanTween.delayedCall(this.gameObject, 2f, delegate ()
            {
                if (Phase == 2) _missiles.Activate(true);
            });
        }

        // Phase 2 after off-screen
        if(Phase == 2 && _entity.GetPercHealth() <= 0.73333335f)
        {
            Phase++;
            _forcefield.Activate(true);
            _missiles.Activate(false);
            // With RunX still set from phase 2, the boss now holds RangeToTarget from both sides.
            _movement.FollowX = true;
            LeanTween.delayedCall(this.gameObject, 2f, delegate ()
            {
                if (Phase != 3) return;
                // Burst grows by one when phase 3 starts its guns.
                _guns.Burst++;
                _guns.Activate(true);
            });
        }

        // Phase 3 after off-screen
        if(Phase == 3 && _entity.GetPercHealth() <= 0.53333336f)
        {
            Phase++;
            _forcefield.Activate(true);
            _movement.FollowX = false;
            // Speed adds up: from its 0.06 default it becomes 0.075 here and 0.095 in phase 6.
            _movement.Speed += 0.015f;
            _guns.Activate(false);
            LeanTween.delayedCall(this.gameObject, 2f, delegate ()
            {
                if (Phase == 4) _vMissiles.Activate(true);
            });
        }

        // Phase 4 after off-screen
        if(Phase == 4 && _entity.GetPercHealth() <= 0.33333334f)
        {
            Phase++;
            _forcefield.Activate(true);
            _movement.FollowX = true;
            _vMissiles.Activate(false);
            LeanTween.delayedCall(this.gameObject, 2f, delegate ()
            {
                // This sets absolute burst counts rather than adding to them.
                _guns.Burst = 2f;
                _guns.Activate(true);
                _vMissiles.Burst = 1f;
                _vMissiles.Activate(true);
            });
        }

        // Phase 5 after off-screen
        if(Phase == 5 && _entity.GetPercHealth() <= 0.2f)
        {
            Phase++;
            _forcefield.Activate(true);
            // The final phase brings jump-based edge swaps, a closer range and faster motion, and
            // leaves the weapons as phase 5 set them.
            _movement.Jumping = true;
            _movement.RangeToTarget = 5;
            _movement.Speed += 0.02f;
        }
    }

    private void EntityOnShieldDamage(Bullet bullet)
    {
        // Hit from either left or right
        if (Phase == 1)
        {
            float angle = Mathf.Deg2Rad * this.gameObject.getAngleTo(bullet.gameObject);
            this.gameObject.GetComponent<SpriteRenderer>().flipX = Mathf.Sign(Mathf.Cos(angle)) < 0;
        }
    }

    // Handle Death
    public void EntityOnDeath(Bullet bullet)
    {
        // Moves the Armature child to local y 0.9 over 22/48 of a second.
        LeanTween.moveLocalY(this.gameObject.transform.Find("Armature").gameObject, 0.9f, 22f / 48f);
        this.enabled = false;
    }
}
