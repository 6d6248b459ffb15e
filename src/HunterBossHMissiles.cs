/*
 * Fires large homing missiles in bursts for the boss, but only while Activate has switched it on.
 * Awake sets the firing values and four parallel shot slots before calling base.Awake.
 * preloadVirtual loads the sprite, sounds and animator that modifyBullet later applies to each
 * spawned bullet. FixedUpdate passes control to the base loop only while the flag is set. Start
 * takes the base class's health-damage handler off the entity and subscribes this class's empty
 * override. Minimize turns the weapon into a smaller variant and switches it on.
 */
using UnityEngine;

public class HunterBossHMissiles : ShootBase
{
    private Sprite _spriteBullet;
    private Object _particleShoot;
    private bool _isActive;

    protected override void preloadVirtual()
    {
        _spriteBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "boss_missile_big");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");
        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_missile/boss_missile");

        // Outside a running game, one shoot particle is spawned with its AudioSource removed, so
        // it makes no sound, and is destroyed after 0.016 s.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject particleShootObj = (GameObject)Instantiate(_particleShoot);
            Object.Destroy(particleShootObj.GetComponent<AudioSource>());
            Object.Destroy(particleShootObj, 0.016f);
        }
    }

    public void Activate(bool b)
    {
        // Besides setting the flag, the base counters are reset to Cooldown, zero and FireRate, so
        // every call starts a fresh firing cycle whether it switches the weapon on or off.
        _isActive = b;
        _currentCooldown = Cooldown;
        _currentBurst = 0;
        _currentRate = FireRate;
    }
    
    private void Awake()
    {
        // All settings and shot lists are filled before base.Awake is called; _shotDelay is
        // assigned only after it, so whatever base.Awake gives it is replaced.
        FireRate = 1.5f;
        Burst    = 2;
        Cooldown = 2f;

        BulletLife    = 3.0f;
        BulletSpeed   = 5.5f;
        BulletHoming  = 0.6f;
        BulletRecoil  = 45;
        BulletIntercept = false;

        TargetRange = 30f;
        TargetArc = 120f;

        Damage = 10;

        // The three lists stay index-aligned, with one delay and one origin per slot. Minimize
        // removes index 1 from each, so they must keep equal lengths of at least two.
        Multishots.Add(0f); Multidelays.Add(0.016f);
        Multishots.Add(0f); Multidelays.Add(0.1f);
        Multishots.Add(0f); Multidelays.Add(0.1f);
        Multishots.Add(0f); Multidelays.Add(0.1f);

        // Origins alternate between x 0.5 and x 2.5 at the same height.
        ShotOrigin.Add(new Vector3(0.5f, -0.8f));
        ShotOrigin.Add(new Vector3(2.5f, -0.8f));
        ShotOrigin.Add(new Vector3(0.5f, -0.8f));
        ShotOrigin.Add(new Vector3(2.5f, -0.8f));

        base.Awake();
        _shotDelay = 0.016f;

    }

    private void Start()
    {
        base.Start();

        // A delegate made from base.EntityOnHealthDamage targets the base implementation, so this
        // removes that handler if the base subscribed it, and adds the empty override below.
        gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
        gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        // While inactive, base.FixedUpdate is not called at all.
        if (_isActive)
        {
            base.FixedUpdate();
        }
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        PlayShootAnimator("Missiles");
    }

    public override void OnBeforeMulti(Vector3 origin)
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

    protected override void modifyBullet(GameObject bullet)
    {
        // RotateAroundLocal takes radians, so this is a quarter turn clockwise; SpriteAngle −90
        // matches it.
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
        Bullet bul = bullet.GetComponent<Bullet>();
        bul.SpriteAngle = -90;
        bul.SprRenderer.sprite = _spriteBullet;
        bul.Anim.enabled = true;
        bul.Anim.runtimeAnimatorController = _bulletAnimator;

        // The smoke trail emits 8 particles per second, each lasting 1.25 s at size 1.25.
        ParticleSystem ps = bul.ParticleSmoke;
        var em = ps.emission;
        em.rate = new ParticleSystem.MinMaxCurve(8f);
        ps.startLifetime = 1.25f;
        ps.startSize = 1.25f;

        // The fire sound plays once per bullet passed through here, at half volume.
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        GOMacros.SetScale(bullet, 0.7f, 0.8f, 0.8f);
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(2.65f, 0.7f);
    }

    /// <summary>
    /// Empty, so health damage to the entity triggers nothing from this weapon.
    /// </summary>
    public override void EntityOnHealthDamage(Bullet bullet)
    {

    }

    /// <summary>
    /// Switches the weapon on directly, without the counter reset that Activate does. Burst drops
    /// to 1 and slot 1 is removed, so the origins [0.5, 2.5, 0.5, 2.5] become [0.5, 0.5, 2.5] and
    /// the delays become [0.016, 0.1, 0.1].
    /// </summary>
    public void Minimize()
    {
        _isActive = true;

        Burst = 1f;
        Cooldown = 2f;
        Multishots.RemoveAt(1); Multidelays.RemoveAt(1);
        ShotOrigin.RemoveAt(1);
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
    }
}
