/*
 * A horizontal big-missile weapon that fires through ShootBase only while the phase component has
 * activated it. Awake fills the ShootBase settings and the Multishots, Multidelays and ShotOrigin
 * lists before calling base.Awake. preloadVirtual loads the sprite, animator, sounds and particle.
 * The hooks play the Missiles animation at the start of a burst and Idle after the last shot.
 * modifyBullet dresses each spawned bullet as a large missile with a smoke trail.
 */
using UnityEngine;

public class MechBossRockets : ShootBase
{
    private Sprite _spriteBullet = null;
    private UnityEngine.Object _particleShoot = null;
    /// <summary>
    /// Off until Activate(true). While false, FixedUpdate skips ShootBase's logic.
    /// </summary>
    private bool _isActive = false;

    protected override void preloadVirtual()
    {
        // Bullets?
        _spriteBullet = this.loadSpritefromAtlas("Atlases/Projectiles", "boss_missile_big");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_missile/boss_missile");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");
        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

        // Before the game starts, the shoot particle is spawned once with its AudioSource removed
        // and destroyed after 0.016 s.
        if (GameManager.Instance.GameStarted == false)
        {
            var pshoot = (GameObject)Instantiate(_particleShoot);
            Destroy(pshoot.GetComponent<AudioSource>());
            Destroy(pshoot, 0.016f);
        }
    }

    /// <summary>
    /// Resets cooldown, burst count and rate, so each activation starts a fresh cycle.
    /// </summary>
    public void Activate(bool b)
    {
        _isActive = b;
        _currentCooldown = Cooldown;
        _currentBurst = 0f;
        _currentRate = FireRate;
    }

    private void Awake()
    {
        // MUST BE SET
        FireRate = 0.4f;

        Burst = 3;
        Cooldown = 2;

        BulletLife = 3;
        BulletSpeed = 6f;
        BulletHoming = 0;
        BulletRecoil = 30;
        BulletIntercept = false;

        TargetRange = 50;
        TargetArc = 180;
        Damage = 10;

        // Entries are added in step across the three lists: two shots, with delays 0.016 s and 0.1
        // s, from origins (-1,1) and (2,1).
        Multishots.Add(15);
        Multidelays.Add(0.016f);
        Multishots.Add(15);
        Multidelays.Add(0.1f);

        ShotOrigin.Add(new Vector3(-1, 1, 0));
        ShotOrigin.Add(new Vector3(2, 1, 0));

        // Go into base ShootBase Awake
        base.Awake();
        // Assigned after base.Awake, so this overwrites any value set there.
        _shotDelay = 0.016f;
    }

    // Use this for initialization
    private void Start()
    {
        // After base.Start, a delegate built from base.EntityOnHealthDamage binds to the ShootBase
        // version. Removing it and adding the empty override leaves damage reactions to the phase
        // component.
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
        // Skipped while the movement swap's charge animations play, and played only on the first
        // shot of a burst.
        if (!_animationRig.IsCurrentStateName("IdleCharge") && !_animationRig.IsCurrentStateName("ChargeIdle"))
        {
            if (_currentBurst == 0)
            {
                // Animation for one shot
                PlayShootAnimator("Missiles");
            }
        }
    }

    public override void OnBeforeMulti(Vector3 origin)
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

        // When the counter equals Burst (3 here), Idle plays 0.33 s later.
        if(_currentBurst == Burst)
        {
            LeanTween.delayedCall(this.gameObject, 0.33f, delegate ()
            {
                PlayShootAnimator("Idle");
            });
        }
    }

    protected override void modifyBullet(GameObject bullet)
    {
        // RotateAroundLocal takes radians, hence the conversion of -90 degrees.
        bullet.transform.RotateAroundLocal(Vector3.forward, -90 * Mathf.Deg2Rad);
        // Modify sprite and animator
        Bullet b = bullet.GetComponent<Bullet>();

        b.SpriteAngle = -90f;
        b.SprRenderer.sprite = _spriteBullet;
        b.Anim.enabled = true;
        b.Anim.runtimeAnimatorController = _bulletAnimator;

        // Modify param
        var fire = b.ParticleSmoke;
        var em = fire.emission;
        // The smoke trail emits 12 particles per second, with 1.25 s life and size 1.55.
        em.rate = new ParticleSystem.MinMaxCurve(12);

        fire.startLifetime = 1.25f;
        fire.startSize = 1.55f;

        // Sfx
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
        GOMacros.SetScale(bullet, 0.7f,0.8f,0.8f);

        var coll = bullet.GetComponent<BoxCollider2D>();
        coll.size = new Vector2(2.65f, 0.7f);
    }

    public override void EntityOnHealthDamage(Bullet bullet)
    {
    }

    public override void OnAfterShoot()
    {
        PlayShootAnimator("Idle");
    }

    // Hit?
    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // Knockback
        DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
    }
}
