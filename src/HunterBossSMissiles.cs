/*
 * Attacks with rockets that come in from the side rather than from the boss. Each shot waits a
 * second, then spawns a rocket 30 units past where the target was and sends it straight at that
 * point. Awake sets two shot slots before base.Awake, and FixedUpdate runs the base loop only
 * while Activate has switched the weapon on. OnBeforeShoot shows a muzzle particle and animation
 * at the boss, and singleShot starts the delayed explosion coroutine. That coroutine builds the
 * rocket and hands it to modifyBullet for its looks, sound and collider. Health hits on the entity
 * go to an empty handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HunterBossSMissiles : ShootBase
{
    private Sprite _spriteBullet;
    private Object _particleShoot;
    private Object _particleHit;
    private Object _particleBlast;
    private bool _isActive;

    public void Activate(bool b)
    {
        // Sets the flag and resets cooldown, burst and rate counters to Cooldown, zero and
        // FireRate.
        _isActive = b;
        _currentCooldown = Cooldown;
        _currentBurst = 0;
        _currentRate = FireRate;
    }

    protected override void preloadVirtual()
    {
        _spriteBullet = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "boss_rocket");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_rocket/boss_rocket");
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");

        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        _particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
        _particleBlast = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");


        // Outside a running game, each of the three particles is spawned with its AudioSource
        // removed and destroyed after 0.016 s.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject particleShootObj = (GameObject)Instantiate(_particleShoot);
            Object.Destroy(particleShootObj.GetComponent<AudioSource>());
            Object.Destroy(particleShootObj, 0.016f);
            GameObject particleHitObj = (GameObject)Instantiate(_particleHit);
            Object.Destroy(particleHitObj.GetComponent<AudioSource>());
            Object.Destroy(particleHitObj, 0.016f);
            GameObject particleBlastObj = (GameObject)Instantiate(_particleBlast);
            Object.Destroy(particleBlastObj.GetComponent<AudioSource>());
            Object.Destroy(particleBlastObj, 0.016f);
        }
    }

    private void Awake()
    {
        FireRate = 1f;
        Burst    = 3;
        Cooldown = 3f;

        BulletLife    = 6.0f;
        BulletSpeed   = 6.5f;
        // With zero homing, each rocket keeps the direction it was launched in.
        BulletHoming  = 0f;
        BulletIntercept = false;

        TargetRange = 50f;
        TargetArc = 180f;

        Damage = 5;

        // Two index-aligned slots, one delay and one origin each.
        Multishots.Add(0f); Multidelays.Add(0.016f);
        ShotOrigin.Add(new Vector3(-2f, 1f, 0f));
        Multishots.Add(0f); Multidelays.Add(0.5f);
        ShotOrigin.Add(new Vector3(1f, 1f, 0f));

        base.Awake();
        // Assigned after base.Awake, so it replaces any value base.Awake set.
        _shotDelay = 0.16f;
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
        if (_isActive)
        {
            base.FixedUpdate();
        }
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        float spX = gameObject.transform.position.x + _spriteOffset.x;
        float spY = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 tgtSpriteOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float tgtX = _currentTarget.transform.position.x + tgtSpriteOffset.x;
        float tgtY = _currentTarget.transform.position.y + tgtSpriteOffset.y;
        float angle = Mathf.Atan2(tgtY - spY, tgtX - spX);
        // +1 when the target is to the right, −1 when it is to the left; it mirrors the slot's x,
        // so origin x −2 becomes +2 when facing left.
        float trust = Mathf.Sign(Mathf.Cos(angle));
        float orgX = origin.x;
        float orgY = origin.y;
        float offX = _spriteOffset.x + orgX * trust;
        float offY = _spriteOffset.y + orgY;

        GameObject particleObj = (GameObject)Instantiate(_particleShoot);
        // Parented to the boss at that mirrored offset, so the particle moves with it.
        particleObj.transform.SetParent(gameObject.transform);
        particleObj.transform.localPosition = new Vector3(offX, offY);
        particleObj.name = "EnemyShootParticle";
        ParticleSystem particles = particleObj.GetComponent<ParticleSystem>();
        particles.Play();
        particles.GetComponent<Renderer>().sortingLayerName = "Animations";
        particleObj.AddComponent<ParticleAutoDestroy>();

        PlayShootAnimator("Rockets");
    }

    /// <summary>
    /// Only lastTargetLoc is used, captured at shot time, so the rocket aims where the target was
    /// then, not a second later. The loop body runs exactly once.
    /// </summary>
    protected override void singleShot(float multi, Vector3 origin, Vector3 lastTargetLoc)
    {
        for (int i = 0; i < 1; i++)
        {
            StartCoroutine(explosion(lastTargetLoc));
        }
    }

    private IEnumerator explosion(Vector3 targetLoc)
    {
        // Disabling a MonoBehaviour does not stop its coroutines, so this loop holds a pending
        // rocket in 0.3 s steps until the component is enabled again.
        yield return new WaitForSeconds(1f);
        while (!enabled)
        {
            yield return new WaitForSeconds(0.3f);
        }

        // The side comes from the boss's current angle to the target, and the rocket starts 30
        // units beyond the aim point, away from the boss. With the boss at x 0 and the aim at (10,
        // 2), it spawns at x 40 with y between −3 and 7 and flies back toward (10, 2).
        float trustAngle = GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad;
        float trustX = targetLoc.x + Mathf.Sign(Mathf.Cos(trustAngle)) * 30;
        float trustY = targetLoc.y + Random.Range(-5f, 5f);
        float trustAngle2 = Mathf.Atan2(targetLoc.y - trustY, targetLoc.x - trustX);

        GameObject bulletObj = (GameObject)Instantiate(_bulletPrefab, new Vector3(trustX, trustY), transform.rotation);
        // Placed under the GameStage object, which is found by name on every rocket.
        bulletObj.transform.SetParent(GameObject.Find("GameStage").transform);
        bulletObj.transform.RotateAroundLocal(Vector3.forward, -90f);
        CollisionControl2D bulletColl2D = bulletObj.GetComponent<CollisionControl2D>();
        Bullet bullet = bulletObj.GetComponent<Bullet>();
        bulletColl2D.setUseGravity(false);
        // Gravity is turned off and the velocity is BulletSpeed along the line from the spawn
        // point to the aim point.
        bulletColl2D.AddVelocity(new Vector3(BulletSpeed * Mathf.Cos(trustAngle2), BulletSpeed * Mathf.Sin(trustAngle2)));
        bullet.Source = gameObject;
        bullet.SourceShoot(this);
        bullet.TimeOut = BulletLife;
        // Damage comes from TotalDamage; the explosion particle is the base field, and the hit
        // sound was loaded in preloadVirtual.
        bullet.Damage = TotalDamage();
        bullet.Target = _currentTarget;
        bullet.Homing = BulletHoming;
        bullet.Intercept = BulletIntercept;
        bullet.HP = BulletHP;
        bullet.Explosion = _explodeParticle;
        bullet.SfxExplode = _hitAudio;

        // Called last, so its sprite, scale and collider override anything above; the fire sound
        // therefore plays when the rocket appears, a second after the shot.
        modifyBullet(bulletObj);
    }

    protected override void modifyBullet(GameObject bullet)
    {
        Bullet bul = bullet.GetComponent<Bullet>();
        bul.SpriteAngle = -90;
        bul.SprRenderer.sprite = _spriteBullet;
        bul.Anim.enabled = true;
        bul.Anim.runtimeAnimatorController = _bulletAnimator;

        ParticleSystem ps = bul.ParticleSmoke;
        var em = ps.emission;
        em.rate = new ParticleSystem.MinMaxCurve(8f);
        // The smoke trail lasts 2.55 s at size 2. The 3.25 × 0.7 collider is shifted 0.8 along
        // local x.
        ps.startLifetime = 2.55f;
        ps.startSize = 2f;

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        GOMacros.SetScale(bullet, 0.75f, 0.75f, 0.75f);
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(3.25f, 0.7f);
        bullet.GetComponent<BoxCollider2D>().offset = new Vector2(0.8f, 0f);
    }

    /// <summary>
    /// Empty, so health damage to the entity triggers nothing from this weapon.
    /// </summary>
    public override void EntityOnHealthDamage(Bullet bullet)
    {

    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // Knocks the hit unit back, using the same values as the homing missiles.
        DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
    }
}
