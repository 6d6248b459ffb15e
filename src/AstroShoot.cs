/*
 * Sets up the astro unit's gun on top of ShootBase. preloadVirtual loads its sounds, bolt
 * animation and impact look. Awake fixes the base stats and the one-off upgrades before base.Awake
 * runs. Start adds the per-level bonuses from SaveManager after base.Start and then calls
 * ResetEntity. modifyBullet restyles each fired bolt, and OnUnitHit with ModifyImpact gives the
 * magenta hit effect and the knockback.
 */
using UnityEngine;

/// <summary>
/// Weapon of the astro unit (index 14): fast laser bolts. Its upgrade entries reuse another unit's
/// text keys; their icons give what each does: 0 interceptor, 1 an extra bolt in the burst, 2
/// pierce, and the per-level slots 3 to 6 add damage, shield, health and range.
/// </summary>
public class AstroShoot : ShootBase
{
    private Object _particleHit;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/sniper");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/sniper_hit");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue2/Sniper_Bullet");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_sniper_blue_impact");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");

        // While the game has not started, one copy of the hit effect is made, stripped of its
        // AudioSource so it is silent, and destroyed after 0.016 s, about one frame at 60 fps.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject obj = (GameObject)Instantiate(_particleHit);
            Destroy(obj.GetComponent<AudioSource>());
            Destroy(obj, 0.016f);
        }
    }

    void Awake()
    {
        FireRate = 0.3f;
        Burst = 2;
        Cooldown = 1.0f;

        BulletLife = 1.0f;
        BulletSpeed = 16.0f;
        BulletHoming = 0.0f;
        BulletRecoil = 3.0f;
        BulletIntercept = false;
        BulletHP = 1;

        TargetRange = 7.0f;
        TargetArc = 90.0f;

        Damage = 4;

        ShotOrigin.Add(new Vector3(0.6f, -0.3f, 0.0f));

        if (SaveManager.Instance.GetUpgradeForUnit(14, 0) > 0)
        {
            BulletIntercept = true;
            BulletDeflect = true;
        }

        if (SaveManager.Instance.GetUpgradeForUnit(14, 1) > 0)
        {
            Burst += 1;
        }

        if (SaveManager.Instance.GetUpgradeForUnit(14, 2) > 0)
        {
            BulletHP = 2;
        }

        // Unity calls this class's Awake, not ShootBase's, so the base setup runs only through
        // this call, after the stats and upgrades above are in place. _shotDelay is set
        // afterwards, so any value base.Awake leaves there is replaced.
        base.Awake();

        _shotDelay = 0.016f;
    }

    void Start()
    {
        base.Start();

        // Per-level slots add a fixed amount per level. With slot 3 at level 2, damage is 4 + 2*2
        // = 8. With slot 6 at level 3, range is 7 + 3 = 10. ResetEntity comes last so it works
        // from the raised shield and health.
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(14, 3);
        gameObject.GetComponent<Entity>().shield += 3 * SaveManager.Instance.GetUpgradeForUnit(14, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(14, 5);
        TargetRange += 1.0f * SaveManager.Instance.GetUpgradeForUnit(14, 6);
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

        // RotateAroundLocal takes radians, so -Mathf.PI / 2 is -90 degrees, the same angle given
        // to SpriteAngle below.
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);

        Bullet b = bullet.GetComponent<Bullet>();
        b.SpriteAngle = -90.0f;
        b.Anim.enabled = true;
        b.Anim.runtimeAnimatorController = _bulletAnimator;
        // These bolts have no smoke: the bullet's smoke system is stopped and cleared, which
        // leaves only the recoloured trail.
        b.ParticleSmoke.Stop();
        b.ParticleSmoke.Clear();
        // The same magenta is set again by hand for the glow and for the impact sparks, so a
        // colour change must be made in all three places.
        b.ParticleTrail.startColor = new Color(1f, 0f, 1f, 1f);
        gameObject.GetComponent<CharControl>().AnimateSpriteShoot();

        GameObject glow = bullet.transform.Find("Glow").gameObject;
        glow.transform.localPosition = new Vector3(0.5f, 0.0f, 0.0f);
        glow.SetColor(255, 0, 255, 128);
        glow.SetScale(0.8f, 0.8f, 1.0f);
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        particle.startSize = 2.5f;
        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

        ParticleSystem.TextureSheetAnimationModule tsa = particle.textureSheetAnimation;
        tsa.numTilesX = 3;
        tsa.numTilesY = 2;

        ParticleSystem.ColorOverLifetimeModule col = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>().colorOverLifetime;
        Gradient grad = new Gradient();
        grad.SetKeys(
            new GradientColorKey[] { new GradientColorKey(new Color(1f, 0f, 1f, 1f), 0.0f), new GradientColorKey(new Color(1f, 0f, 1f, 1f), 1.0f) },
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
        GameObject response = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
        // The effect is parented to the object named GameStage, which is looked up by name on
        // every hit. If no such object exists, Find returns null and reading its transform throws.
        response.transform.SetParent(GameObject.Find("GameStage").transform);
        response.name = "BulletDestroyParticle";

        ParticleSystem particle = response.GetComponent<ParticleSystem>();
        ModifyImpact(particle);
        particle.Play();
        particle.GetComponent<Renderer>().sortingLayerName = "Animations";
        response.AddComponent<ParticleAutoDestroy>();

        DoKnockback(bullet.gameObject, unit, 3.0f, 3.0f, 0.1f);
    }
}
