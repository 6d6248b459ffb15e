/*
 * A rocket-rain weapon: each shot drops two markers near the target, and a second later a rocket
 * falls from high above onto each. ShootBase timing runs through FixedUpdate only after the phase
 * component calls Activate(true). singleShot places the markers and starts one explosion coroutine
 * per marker. The coroutine builds the rocket from _bulletPrefab, copies the weapon settings onto
 * its Bullet and calls modifyBullet to apply the sprite, smoke, sound and collider. Rockets spawn
 * with gravity off and a velocity of magnitude 10 aimed at their marker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MechBossVMissiles : ShootBase
{
    private Sprite _spriteBullet = null;
    private UnityEngine.Object _particleShoot = null;
    private UnityEngine.Object _particleHit = null;
    private UnityEngine.Object _particleBlast = null;
    /// <summary>
    /// Off until the phase component activates it in phase 4.
    /// </summary>
    private bool _isActive = false;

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
        _spriteBullet = this.loadSpritefromAtlas("Atlases/Projectiles", "boss_rocket");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_rocket/boss_rocket");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");
        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        _particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
        _particleBlast = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");

        // Before the game starts, the three particles are spawned once without sound and each is
        // destroyed after 0.016 s.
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
        FireRate = 1f;

        // Bursts are 3 with a 3 s cooldown. Phase 5 lowers Burst to 1.
        Burst = 3;
        Cooldown = 3;

        BulletLife = 3;
        BulletSpeed = 28f;
        BulletHoming = 0;
        BulletIntercept = false;

        TargetRange = 50;
        TargetArc = 180;
        Damage = 5;

        // Two paired shots, with delays 0.016 s and 0.5 s, from origins (-2,1) and (1,1).
        Multishots.Add(0);
        Multidelays.Add(0.016f);
        ShotOrigin.Add(new Vector3(-2, 1, 0));
        Multishots.Add(0);
        Multidelays.Add(0.5f);
        ShotOrigin.Add(new Vector3(1, 1, 0));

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

        // The Rockets animation waits out the movement swap's charge animations.
        if(_animationRig.IsCurrentStateName("IdleCharge") == false && _animationRig.IsCurrentStateName("ChargeIdle") == false)
        {
            PlayShootAnimator("Rockets");
        }
    }

    protected override void singleShot(float multi, Vector3 origin, Vector3 lastTargetLoc)
    {
        // Spawn 2 markers near the target location, each followed by a falling rocket
        for (var i = 0; i < 2; ++i)
        {
            // The marker sits 2 units below the boss's current height, not at the target's height,
            // up to 6 units either side of the target: a target at x 30 gives a marker anywhere
            // from 24 to 36.
            Vector3 targetLoc = lastTargetLoc;
            targetLoc.y = this.gameObject.transform.position.y - 2f;
            targetLoc.x += UnityEngine.Random.Range(-6f, 6f);

            var pshoot = Instantiate(_particleShoot) as GameObject;
            pshoot.transform.position = targetLoc;
            pshoot.transform.SetParent(this.gameObject.transform.parent);
            pshoot.name = "EnemyShootParticle";
            pshoot.SetScale(2f, 2f, 2f);

            var particle = pshoot.GetComponent<ParticleSystem>();
            particle.Play();
            particle.GetComponent<Renderer>().sortingLayerName = "Animations";
            pshoot.AddComponent<ParticleAutoDestroy>();

            // One coroutine per marker, so every shot yields two rockets.
            StartCoroutine(explosion(targetLoc));
        }
    }

    IEnumerator explosion(Vector3 targetLoc)
    {
        yield return new WaitForSeconds(1);

        // Coroutines keep running while a component is disabled, so this holds the rocket,
        // checking every 0.3 s, until the component is enabled again.
        while (this.enabled == false)
        {
            yield return new WaitForSeconds(0.3f);
        }

        // The spawn point is 25 units above the boss and up to 5 units sideways from the marker.
        float spawnX = targetLoc.x + UnityEngine.Random.Range(-5f,5f);
        float spawnY = this.gameObject.transform.position.y + 25;
        // A marker 27 below and 3 left of the spawn gives atan2(-27,-3), about -96 degrees, so the
        // velocity set below is roughly (-1.1, -9.9).
        float angle = Mathf.Atan2(targetLoc.y - spawnY, targetLoc.x - spawnX);

        var bullet = (GameObject)Instantiate(_bulletPrefab, new Vector3(spawnX, spawnY, 0), this.transform.rotation);
        // Parented under the object named GameStage, looked up by name on each spawn.
        bullet.transform.SetParent(GameObject.Find("GameStage").transform);
        bullet.transform.RotateAroundLocal(Vector3.forward, -90);
        var colScript = bullet.GetComponent<CollisionControl2D>();
        var bulletScript = bullet.GetComponent<Bullet>();
        // With gravity off, the rocket keeps a straight line at speed 10.
        colScript.setUseGravity(false);
        colScript.AddVelocity(new Vector3(10f * Mathf.Cos(angle), 10f * Mathf.Sin(angle), 0));
        // Source, lifetime, damage, target, homing, intercept, HP and hit effects come from this
        // weapon's ShootBase settings.
        bulletScript.Source = this.gameObject;
        bulletScript.SourceShoot(this);
        bulletScript.TimeOut = BulletLife;
        bulletScript.Damage = TotalDamage();
        bulletScript.Target = _currentTarget;
        bulletScript.Homing = BulletHoming;
        bulletScript.Intercept = BulletIntercept;
        bulletScript.HP = BulletHP;
        bulletScript.Explosion = _explodeParticle;
        bulletScript.SfxExplode = _hitAudio;
        // modifyBullet also plays the fire sound, so it sounds when the rocket appears rather than
        // when the marker is placed.
        modifyBullet(bullet);
    }

    protected override void modifyBullet(GameObject bullet)
    {
        // Modify sprite and animator
        Bullet b = bullet.GetComponent<Bullet>();

        b.SpriteAngle = -90f;
        b.SprRenderer.sprite = _spriteBullet;
        b.Anim.enabled = true;
        b.Anim.runtimeAnimatorController = _bulletAnimator;

        // Modify param
        var fire = b.ParticleSmoke;
        var em = fire.emission;
        em.rate = new ParticleSystem.MinMaxCurve(12);

        // The smoke trail is longer and larger than the horizontal missiles': 2.55 s life, size 2.
        fire.startLifetime = 2.55f;
        fire.startSize = 2.0f;

        // Sfx
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
        GOMacros.SetScale(bullet, 0.8f,0.8f,0.8f);

        var coll = bullet.GetComponent<BoxCollider2D>();
        // The collider is shifted 1 unit along the rocket and sized 3 by 0.75.
        coll.offset = new Vector2(1f, 0);
        coll.size = new Vector2(3f, 0.75f);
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
