/*
 * Sets up a ranged unit that fires slow green projectiles which weave up and down as they fly.
 * preloadVirtual loads the audio, animator, impact material and hit particle, and Awake and Start
 * set base stats and add saved upgrade levels around the base class's own calls. modifyBullet
 * restyles each fired bullet and starts the jitter coroutine, which steers it every frame. A unit
 * hit spawns a styled impact and knocks the unit back. A bullet-on-bullet hit can turn the enemy
 * projectile around and send it back at its shooter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GhostShoot : ShootBase
{

    private UnityEngine.Object _particleHit;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_geist/Ghost_Bullet");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_green_impact");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");

        // Skipped once the game is running. The warm-up copy has its AudioSource removed and lives
        // about one frame (0.016 s).
        if (!GameManager.Instance.GameStarted)
        {
            //Preload Particle
            GameObject particle;
            particle = (GameObject)Instantiate(_particleHit);
            Destroy(particle.GetComponent<AudioSource>());
            Destroy(particle, 0.016f);
        }
    }

    // Use this for initialization
    void Awake()
    {
        // All stats, including the slot 0 and slot 2 upgrades, are set before base.Awake runs.
        // _shotDelay is set after it, so this value overwrites anything base.Awake assigns to that
        // field.
        FireRate = 1f;
        Burst = 2;
        Cooldown = 1.5f;
        BulletLife = 5f;
        BulletSpeed = 7f;
        BulletHoming = 0f;
        BulletHP = 3;
        BulletIntercept = true;
        TargetRange = 7f;
        TargetArc = 180f;
        Damage = 4;
        ShotOrigin.Add(new Vector3(0, -0.4f, 0f));

        //Burst Left
        if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GHOST, 0) > 0)
        {
            Burst += 1;
        }

        //Vector Fortune
        if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GHOST, 2) > 0)
        {
            BulletHP = 6;
        }

        base.Awake();
        _shotDelay = 0.016f;
    }

    // Use this for initialization
    void Start()
    {
        // After base.Start, the bonuses scale by level: slot 4 at level 2 raises Damage from 4 to
        // 8, slot 5 adds 3 health per level, and slot 6 at level 3 widens TargetRange from 7 to
        // 10. ResetEntity runs only after the health change.
        base.Start();
        //Modify Stats
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GHOST, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GHOST, 5);
        TargetRange += 1f * SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GHOST, 6);
        gameObject.GetComponent<Entity>().ResetEntity();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate()
    {
        base.FixedUpdate();
    }

    protected override void modifyBullet(GameObject bullet)
    {
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        // -PI/2 is a quarter turn, the same -90 degrees later given as SpriteAngle. The static
        // sprite is then cleared so that the animator draws the projectile.
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
        Bullet bulletScript = bullet.GetComponent<Bullet>();
        bulletScript.SpriteAngle = -90f;
        bulletScript.SprRenderer.sprite = null;
        bulletScript.Anim.enabled = true;
        bulletScript.Anim.runtimeAnimatorController = _bulletAnimator;

        //Smoke
        var smoke = bulletScript.ParticleSmoke;
        // The emission module is a struct handle onto the particle system, so setting rate on this
        // local copy still changes the live smoke, to 8 particles per second.
        var einSmoke = smoke.emission;
        einSmoke.rate = new ParticleSystem.MinMaxCurve(8f);
        smoke.startColor = new UnityEngine.Color(0.5f, 1f, 0f, 1f);
        smoke.startLifetime = 0.65f;
        smoke.startSize = 1.5f;

        //Trail
        var trail = bulletScript.ParticleTrail;
        trail.Stop();
        trail.Clear();

        gameObject.GetComponent<CharControl>().AnimateSpriteShoot();
        // The coroutine runs on this shooter, not on the bullet. Its loop ends when the bullet's
        // CollisionControl2D is destroyed, and it also stops if this component's GameObject is
        // destroyed or deactivated.
        StartCoroutine(jitter(bullet.GetComponent<CollisionControl2D>()));

        // The bullet prefab must have a child named Glow, or Find returns null here.
        GameObject glow = bullet.transform.Find("Glow").gameObject;
        GOMacros.SetColor(glow, 0, 255, 0, 128);
        GOMacros.SetScale(glow, 1f, 1f, 1f);

        bullet.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
    }

    IEnumerator spin(GameObject obj, float vel)
    {
        while (obj != null)
        {
            Vector3 newAngles = obj.transform.eulerAngles;
            newAngles.z -= 3 * Mathf.Sign(vel);
            obj.transform.eulerAngles = newAngles;

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Turns the bullet's velocity a few degrees each frame and keeps its current speed. The start
    /// heading comes from the velocity. sign is +1 when the shot points right (cos &gt;= 0) and -1
    /// when it points left, and a left-bound sprite is flipped vertically.
    /// </summary>
    IEnumerator jitter(CollisionControl2D obj)
    {
        int i = 0;
        int multiplier = 1;
        float angle = Mathf.Atan2(obj.GetVelocity().y, obj.GetVelocity().x) * Mathf.Rad2Deg;

        float sign = Mathf.Sign(Mathf.Cos(angle * Mathf.Deg2Rad));
        if (sign == -1f && !obj.gameObject.GetComponent<SpriteRenderer>().flipY)
        {
            obj.gameObject.GetComponent<SpriteRenderer>().flipY = true;
        }

        // For a shot heading right (angle 0, sign 1), the heading starts at 60 and drops 4 per
        // frame to -68 after 32 frames. Then i has passed 30 and multiplier flips, so the heading
        // climbs back to 60 over the next 32 frames, and so on. A left-bound shot mirrors this
        // around 180. The steps happen once per rendered frame, so the weave speed follows the
        // frame rate.
        angle += 60f * sign;

        while (obj != null)
        {
            float speed = obj.GetVelocity().magnitude;
            angle -= 4 * multiplier * sign;
            obj.setVelocityX(speed * Mathf.Cos(angle * Mathf.Deg2Rad));
            obj.setVelocityY(speed * Mathf.Sin(angle * Mathf.Deg2Rad));
            if (i++ > 30)
            {
                i = 0;
                multiplier *= -1;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // Slot 2 adds 2 to this bullet's Damage field on every unit hit. That same upgrade raises
        // BulletHP to 6, so the value can climb across several hits.
        if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GHOST, 2) > 0)
        {
            bullet.Damage += 2;
        }

        // The impact spawns at the bullet's pose under GameStage, which must exist. ModifyImpact
        // runs before Play, so the first particles already use its settings.
        GameObject go_particle = Instantiate(_particleHit as GameObject, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation);
        go_particle.transform.SetParent(GameObject.Find("GameStage").transform);
        go_particle.name = "BulletDestroyParticle";

        // Setup the particle system.
        ParticleSystem _particleDestroy = go_particle.GetComponent<ParticleSystem>();
        ModifyImpact(_particleDestroy);
        _particleDestroy.Play();
        _particleDestroy.GetComponent<Renderer>().sortingLayerName = "Animations";
        go_particle.AddComponent<ParticleAutoDestroy>();

        DoKnockback(bullet.gameObject, unit, 3f, 3f, 0.1f);
    }

    public override void OnBulletHit(Bullet bullet, GameObject target)
    {
        if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GHOST, 2) > 0)
        {
            bullet.Damage += 2;
        }

        //Trait: Deadly Finesse: Should deflect enemy pea.
        if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GHOST, 1) > 0)
        {
            deflectBullet(target);
        }


    }
    private void deflectBullet(GameObject target)
    {
        //Modify Trail
        GameObject glow = target.transform.Find("Glow").gameObject;
        GOMacros.SetColor(glow, 0, 255, 0, 128);

        var smoke = target.GetComponent<Bullet>().ParticleSmoke;
        ParticleSystem.EmissionModule einSmoke = smoke.emission;
        smoke.startColor = new UnityEngine.Color(0.5f, 1f, 0f, 1f);

        //Trail
        var trail = target.GetComponent<Bullet>().ParticleTrail;
        ParticleSystem.EmissionModule eInTrail = trail.emission;
        trail.startColor = new UnityEngine.Color(0.5f, 1f, 0f, 1f);

        Bullet targetBullet = target.GetComponent<Bullet>();
        //Swap Source/Owner
        GameObject origTarget = targetBullet.Source;
        // Ownership swaps: this shooter becomes Source and the original shooter becomes Target,
        // and InitSource and SourceShoot are then called for the new owner. Multiplying by 1f
        // leaves Damage unchanged.
        targetBullet.Source = gameObject;
        targetBullet.Target = origTarget;
        targetBullet.Damage = (int)(targetBullet.Damage * 1f); //> BaseDamage * 100% damage
        targetBullet.InitSource();
        targetBullet.SourceShoot(this);
        targetBullet.Homing = 2f;
        targetBullet.TimeOut = 10f;

        // The bullet is turned to face its new target and gains one HP. Its velocity is reversed
        // and grown by a quarter, so (4, -2) becomes (-5, 2.5).
        float bulletAngle = GOMacros.getAngleTo(targetBullet.Source, targetBullet.Target);
        Quaternion bulletRotation = targetBullet.transform.localRotation;
        bulletRotation.eulerAngles = new Vector3(0f, 0f, bulletAngle);
        targetBullet.transform.localRotation = bulletRotation;

        targetBullet.HP += 1;

        CollisionControl2D collision = targetBullet.GetComponent<CollisionControl2D>();
        Vector3 vel = collision.GetVelocity();
        collision.setVelocityX(vel.x * -1.25f);
        collision.setVelocityY(vel.y * -1.25f);
    }

    public override void OnBulletDestroyed(Bullet bullet)
    {
    }

    /// <summary>
    /// The impact is set to size 3 with the green material and a 3 by 2 texture sheet (6 frames).
    /// Its Sparks child, which must exist, fades alpha from 1 to 0 over its life.
    /// </summary>
    public override void ModifyImpact(ParticleSystem particle)
    {
        //Ripped from Rocketeer
        particle.startSize = 3f;

        Renderer rend = particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>();
        rend.material = _impactMaterial;

        ParticleSystem.TextureSheetAnimationModule texture = particle.textureSheetAnimation;

        texture.numTilesX = 3;
        texture.numTilesY = 2;

        //Green Impact Sparks
        ParticleSystem.ColorOverLifetimeModule sparkLife = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>().colorOverLifetime;

        Gradient gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
        sparkLife.color = gradient;
    }
}
