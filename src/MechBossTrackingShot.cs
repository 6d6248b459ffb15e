/*
 * A ground-strike gun that marks where the target stood and detonates an area there a second
 * later. It reuses ShootBase's timing through FixedUpdate while active, which it is from the
 * start, and the phase component turns it off and on. singleShot spawns a marker particle at the
 * recorded target location and starts the explosion coroutine. The coroutine damages, marks and
 * knocks back entities in a 1.5-unit circle and leaves a blast particle. OnBeforeShoot plays the
 * Guns animation unless a charge animation is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MechBossTrackingShot : ShootBase
{
    private Sprite _spriteBullet = null;
    private UnityEngine.Object _particleShoot = null;
    private UnityEngine.Object _particleHit = null;
    private UnityEngine.Object _particleBlast = null;
    /// <summary>
    /// Active from the start, unlike the missile weapons, so it fires in phase 1 without being
    /// activated.
    /// </summary>
    private bool _isActive = true;

    /// <summary>
    /// Gives a fresh cooldown, burst count and rate on every toggle.
    /// </summary>
    public void Activate(bool b)
    {
        _isActive = b;
        _currentCooldown = Cooldown;
        _currentBurst = 0f;
        _currentRate = FireRate;
    }

    protected override void preloadVirtual()
    {
        // Bullets?
        _spriteBullet = null;
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue/Sniper_Bullet");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        _particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
        _particleBlast = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");

        // Before the game starts, each of the three particles is spawned once with its sound
        // removed and destroyed after 0.016 s.
        if (GameManager.Instance.GameStarted == false)
        {
            var pshoot = (GameObject)Instantiate(_particleShoot);
            Destroy(pshoot.GetComponent<AudioSource>());
            Destroy(pshoot, 0.016f);
            var phit = (GameObject)Instantiate(_particleHit);
            Destroy(phit.GetComponent<AudioSource>());
            Destroy(phit, 0.016f);
            var pblast = (GameObject)Instantiate(_particleBlast);
            Destroy(pblast.GetComponent<AudioSource>());
            Destroy(pblast, 0.016f);
        }
    }

    private void Awake()
    {
        // MUST BE SET
        FireRate = 0.8f;

        Burst = 3;
        Cooldown = 2;

        BulletLife = 4;
        BulletSpeed = 12f;
        BulletHoming = 0;
        BulletIntercept = false;

        TargetRange = 50;
        TargetArc = 180;
        Damage = 5;

        // Two paired shots, with delays 0.016 s and 0.3 s, from origins (0.5,-1.35) and
        // (2.5,-1.35).
        Multishots.Add(0);
        Multidelays.Add(0.016f);
        ShotOrigin.Add(new Vector3(0.5f, -1.35f, 0));
        Multishots.Add(0);
        Multidelays.Add(0.3f);
        ShotOrigin.Add(new Vector3(2.5f, -1.35f, 0));

        // Go into base ShootBase Awake
        base.Awake();
        // Overwrites whatever base.Awake set.
        _shotDelay = 0.016f;
    }

    // Use this for initialization
    private void Start()
    {
        // After base.Start, the ShootBase damage handler is swapped for the empty override below.
        base.Start();

        // Remove base one and hook custom
        this.gameObject.GetComponent<Entity>().EntityOnHealthDamage -= new Entity.EntityDamageEvent(base.EntityOnHealthDamage);
        this.gameObject.GetComponent<Entity>().EntityOnHealthDamage += new Entity.EntityDamageEvent(EntityOnHealthDamage);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    // Always after other game logic update
    private void FixedUpdate()
    { 
        if(_isActive)
        {
            // Shoot logic
            base.FixedUpdate();
        }
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        float thisX = this.gameObject.transform.position.x + _spriteOffset.x;
        float thisY = this.gameObject.transform.position.y + _spriteOffset.y;
        Vector2 spriteOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float targetX = _currentTarget.transform.position.x + spriteOffset.x;
        float targetY = _currentTarget.transform.position.y + spriteOffset.y;

        // Distance & speed
        float vx = targetX - thisX;
        float vy = targetY - thisY;
        float angle = Mathf.Atan2(vy, vx);

        thisX = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        thisY = _spriteOffset.y + origin.y;

        // Charge animations belong to the movement swap and take priority.
        if(_animationRig.IsCurrentStateName("IdleCharge") == false && _animationRig.IsCurrentStateName("ChargeIdle") == false)
        {
            PlayShootAnimator("Guns");
        }
    }

    /// <summary>
    /// Places a marker at lastTargetLoc instead of a bullet, parented to the boss's parent and
    /// scaled 2x, and ParticleAutoDestroy removes it. The location is fixed here, so the target has
    /// one second to leave it.
    /// </summary>
    protected override void singleShot(float multi, Vector3 origin, Vector3 lastTargetLoc)
    {
        var pshoot = Instantiate(_particleShoot) as GameObject;
        pshoot.transform.position = lastTargetLoc;
        pshoot.transform.SetParent(this.gameObject.transform.parent);
        pshoot.name = "EnemyShootParticle";
        pshoot.SetScale(2f, 2f, 2f);

        var particle = pshoot.GetComponent<ParticleSystem>();
        particle.Play();
        particle.GetComponent<Renderer>().sortingLayerName = "Animations";
        pshoot.AddComponent<ParticleAutoDestroy>();

        StartCoroutine(explosion(lastTargetLoc));
    }

    /// <summary>
    /// Waits 1 s, then resolves the strike at the marked spot.
    /// </summary>
    IEnumerator explosion(Vector3 targetLoc)
    {
        yield return new WaitForSeconds(1);

        // Explode
        // Set Hitmask
        var targetMask = TargetFunctions.getTargetMask(this.gameObject);

        // Only colliders on the layers from getTargetMask within 1.5 units of the mark count.
        Collider2D[] cols = Physics2D.OverlapCircleAll(targetLoc, 1.5f, targetMask);
        for (int i = 0, size = cols.Length; i < size; ++i)
        {
            var col = cols[i];
            var target = col.GetComponent<Entity>();
            // Colliders without an Entity are ignored. Each hit takes Damage (5), with a dummy
            // made by CreateDummy as the bullet.
            if (target != null)
            {
                target.TakeDamage(Damage, ShootBase.CreateDummy(gameObject), this.gameObject);
                var p = (GameObject)Instantiate(_particleHit, this.gameObject.transform.position, this.gameObject.transform.rotation);
                // The hit particle sticks to the victim at its sprite offset and is removed after
                // 3 s. Knockback pushes from that particle.
                p.transform.SetParent(col.transform);
                p.transform.localPosition = TargetFunctions.getSpriteOffset(col.gameObject);
                p.name = "BulletDestroyParticle";
                Destroy(p, 3); // Should be in-synced with smoke particle
                DoKnockback(p, col.gameObject, 4f, 4f, 0.3f);
            }
        }

        // The blast plays at the mark whether or not anything was hit.
        var exp = Instantiate(_particleBlast, targetLoc, new Quaternion()) as GameObject;
        exp.name = "EnergyBlastParticle";
        exp.SetScale(1.75f, 1.75f, 1.75f);
        Destroy(exp, 3f);
    }

    protected override void modifyBullet(GameObject bullet)
    {
    }

    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

    // Hit?
    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // Knockback
        DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
    }
}
