/*
 * Builds the starter unit's blaster on ShootBase. preloadVirtual loads the audio, the bolt
 * animator and the impact material. Awake sets the base stats and one-off upgrades before
 * base.Awake, and Start adds the per-level bonuses after base.Start and finishes with ResetEntity.
 * modifyBullet restyles each spawned bolt in cyan, and OnUnitHit spawns a tinted impact effect and
 * applies knockback.
 */
using UnityEngine;

/// <summary>
/// Weapon of the starter unit (index 0): a steady blaster firing short bursts of blue bolts.
/// Upgrades: 0 intercepts enemy bullets, 1 and 2 each add a bolt to the burst, and the per-level
/// slots 3 to 6 add damage, shield, health and range.
/// </summary>
public class EddieShoot : ShootBase
{
    private Object _particleHit;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue/Energy_Bullet");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_energy_impact");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");

        // Before the game starts, one silent copy of the hit effect lives for about one frame.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject obj = (GameObject)Instantiate(_particleHit);
            Destroy(obj.GetComponent<AudioSource>());
            Destroy(obj, 0.016f);
        }
    }

    void Awake()
    {
        FireRate = 0.4f;
        Burst = 2;
        Cooldown = 1.0f;

        BulletLife = 1.2f;
        BulletSpeed = 12.0f;
        BulletHoming = 0.0f;
        BulletRecoil = 5.0f;
        BulletIntercept = false;

        TargetRange = 6.0f;
        TargetArc = 90.0f;

        Damage = 3;

        ShotOrigin.Add(new Vector3(0.6f, -0.5f, 0.0f));

        // Interceptor: enemy bullets become targets and are met in flight.
        if (SaveManager.Instance.GetUpgradeForUnit(0, 0) > 0)
        {
            BulletIntercept = true;
            BulletDeflect = true;
        }

        // Extra Bullet, twice: the burst goes from 2 up to 4.
        if (SaveManager.Instance.GetUpgradeForUnit(0, 1) > 0)
        {
            Burst += 1;
        }

        if (SaveManager.Instance.GetUpgradeForUnit(0, 2) > 0)
        {
            Burst += 1;
        }

        // base.Awake runs only after every field above has its final value. _shotDelay is set
        // after it, so any value base.Awake put there is replaced.
        base.Awake();

        _shotDelay = 0.016f;
    }

    void Start()
    {
        base.Start();

        // With slot 3 at level 2 and slot 6 at level 1, damage becomes 3 + 4 = 7 and range becomes
        // 6 + 1 = 7.
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(0, 3);
        gameObject.GetComponent<Entity>().shield += 3 * SaveManager.Instance.GetUpgradeForUnit(0, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(0, 5);
        TargetRange += 1.0f * SaveManager.Instance.GetUpgradeForUnit(0, 6);
        // Runs last, after the shield and health bonuses are added.
        gameObject.GetComponent<Entity>().ResetEntity();
    }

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

        // RotateAroundLocal takes radians, so the angle is converted; the bolt is turned by the
        // same -90 degrees that SpriteAngle records.
        bullet.transform.RotateAroundLocal(Vector3.forward, -90.0f * Mathf.Deg2Rad);

        Bullet bulletScript = bullet.GetComponent<Bullet>();
        bulletScript.SpriteAngle = -90.0f;
        bulletScript.Anim.enabled = true;
        bulletScript.Anim.runtimeAnimatorController = _bulletAnimator;
        // The smoke system that comes with the bullet is stopped and cleared, so these bolts leave
        // only the cyan trail.
        bulletScript.ParticleSmoke.Stop();
        bulletScript.ParticleSmoke.Clear();
        bulletScript.ParticleTrail.startColor = new Color(0.0f, 0.8f, 1.0f, 1.0f);
        gameObject.GetComponent<CharControl>().AnimateSpriteShoot();

        GameObject glow = bullet.transform.Find("Glow").gameObject;
        // The glow is moved 0.5 along the bolt's local x.
        glow.transform.localPosition = new Vector3(0.5f, 0.0f, 0.0f);
        glow.SetColor(0, 200, 255, 128);
        glow.SetScale(0.8f, 0.8f, 1.0f);
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        particle.startSize = 2.0f;
        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

        ParticleSystem.TextureSheetAnimationModule tsa = particle.textureSheetAnimation;
        tsa.numTilesX = 3;
        tsa.numTilesY = 2;

        ParticleSystem.ColorOverLifetimeModule col = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>().colorOverLifetime;
        Gradient grad = new Gradient();
        // The sparks stay cyan and fade from alpha 1 to 0 over their lifetime. The impact material
        // is read as a 3 by 2 sheet of six frames.
        grad.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.cyan, 0.0f), new GradientColorKey(Color.cyan, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
        );
        col.color = new ParticleSystem.MinMaxGradient(grad);
    }

    public override void OnBulletTimeout(Bullet bullet)
    {
        bullet.DetachParticle();
        bullet.gameObject.SetVisible(false);
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // The effect starts at the bullet's position and rotation, not the unit's. It is parented
        // to GameStage, so it does not move with the unit that was hit.
        GameObject response = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
        response.transform.SetParent(GameObject.Find("GameStage").transform);
        response.name = "BulletDestroyParticle";

        ParticleSystem particle = response.GetComponent<ParticleSystem>();
        ModifyImpact(particle);
        particle.Play();
        particle.GetComponent<Renderer>().sortingLayerName = "Animations";
        response.AddComponent<ParticleAutoDestroy>();

        // AstroShoot and EnergyGunShoot use the same knockback arguments, 3, 3 and 0.1;
        // MissilesShoot uses 5, 5 and 0.1.
        DoKnockback(bullet.gameObject, unit, 3.0f, 3.0f, 0.1f);
    }
}
