/*
 * A close-range attack that fires no projectile. Each shot plays the fire sound and flings every
 * entity within 1.5 units of the target's last position up and away from the mech, with a hit
 * particle on each. Awake sets a 2-unit target range and one shot origin before base.Awake.
 * FixedUpdate forwards to the base loop with no on/off flag, so this attack has no Activate
 * switch. Start swaps the base health handler for an empty override, and modifyBullet and
 * OnUnitHit are empty as well.
 */
using UnityEngine;

public class MechBossKnockback : ShootBase
{
    private Object _particleShoot;
    private Object _particleHit;

    protected override void preloadVirtual()
    {
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");

        _particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
    }
    
    private void Awake()
    {
        FireRate = 1;
        Burst    = 1;
        Cooldown = 0.8f;

        BulletLife    = 0.05f;
        BulletSpeed   = 8f;
        BulletHoming  = 20;
        BulletIntercept = false;

        // A 2-unit range keeps the attack to targets right beside the mech.
        TargetRange = 2f;
        TargetArc = 180f;

        Damage = 0;

        ShotOrigin.Add(new Vector3(1.5f, -3.5f));


        base.Awake();
        // Assigned after base.Awake, so it replaces any value base.Awake set.
        _shotDelay = 0.05f;

    }

    private void Start()
    {
        base.Start();

        // Takes the base implementation's delegate off the entity and subscribes the empty
        // override below.
        gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
        gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        base.FixedUpdate();
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        float spX = gameObject.transform.position.x + _spriteOffset.x;
        float spY = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 tgtSpriteOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float tgtX = _currentTarget.transform.position.x + tgtSpriteOffset.x;
        float tgtY = _currentTarget.transform.position.y + tgtSpriteOffset.y;
        float angle = Mathf.Atan2(tgtY - spY, tgtX - spX);
        float trust = Mathf.Sign(Mathf.Cos(angle));
        float orgX = origin.x;
        float orgY = origin.y;
        float offX = _spriteOffset.x + orgX * trust;
        float offY = _spriteOffset.y + orgY;

    }

    public override void OnAfterShoot()
    {
    }

    protected override void singleShot(float multi, Vector3 origin, Vector3 lastTargetLoc)
    {
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
        // Searches only the layers that TargetFunctions gives as targets for this object;
        // colliders without an Entity are skipped.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(lastTargetLoc, 1.5f, TargetFunctions.getTargetMask(gameObject));
        foreach (Collider2D col in colliders)
        {
            if (col.GetComponent<Entity>() != null)
            {
                CollisionControl2D colControl = col.GetComponent<CollisionControl2D>();

                // Only the horizontal side matters: +1 when the unit's sprite point is right of
                // the mech's, −1 when left. With the mech at x 3, a unit at x 5 gets velocity (16,
                // 18) and a unit at x 1 gets (−16, 18).
                float trustSpX = gameObject.transform.position.x + _spriteOffset.x;
                float trustSpY = gameObject.transform.position.y + _spriteOffset.y;
                Vector2 trustSpriteOffset = TargetFunctions.getSpriteOffset(col.gameObject);
                float trustTgtX = col.gameObject.transform.position.x + trustSpriteOffset.x;
                float trustTgtY = col.gameObject.transform.position.y + trustSpriteOffset.y;
                float trustAngle = Mathf.Atan2(trustTgtY - trustSpY, trustTgtX - trustSpX);
                float trustingXs = Mathf.Sign(Mathf.Cos(trustAngle));

                // The velocity is set, not added, so it replaces the unit's current motion. Units
                // with CharControl also get knockback 0.7.
                colControl.setVelocityX(16f * trustingXs);
                colControl.setVelocityY(18f);
                if (col.GetComponent<CharControl>())
                {
                    col.GetComponent<CharControl>().AddKnockback(0.7f);
                }

                // A hit particle appears at each flung unit under GameStage, and is played only if
                // it has a ParticleSystem.
                GameObject particleObj = (GameObject)Instantiate(_particleHit, col.gameObject.transform.position, new Quaternion());
                particleObj.transform.SetParent(GameObject.Find("GameStage").transform);
                particleObj.name = "BulletDestroyParticle";
                ParticleSystem particles = particleObj.GetComponent<ParticleSystem>();

                if (particles != null)
                {
                    particles.Play();
                    particles.GetComponent<Renderer>().sortingLayerName = "Animations";
                    particleObj.AddComponent<ParticleAutoDestroy>();
                }
            }
        }
    }

    /// <summary>
    /// Empty, since singleShot here creates no bullet to modify.
    /// </summary>
    protected override void modifyBullet(GameObject bullet)
    {

    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {

    }

    public override void EntityOnHealthDamage(Bullet bullet)
    {

    }
}
