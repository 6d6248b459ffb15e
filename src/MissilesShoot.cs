/*
 * Fits the missile unit with a ShootBase launcher whose shots carry a sprite and smoke instead of
 * an animation. Awake sets the base stats, the first entries of the parallel Multishots,
 * Multidelays and ShotOrigin lists and the unique upgrades, all before base.Awake. Start adds
 * damage, health and range per level after base.Start, then calls ResetEntity. OnBeforeShoot plays
 * the shoot animation, modifyBullet styles each missile, and OnUnitHit spawns an orange impact
 * with a stronger knockback.
 */
using UnityEngine;

/// <summary>
/// Weapon of the missile unit (index 2): homing missiles (Bullet.Homing) launched in bursts.
/// Upgrades: 0 and 1 each add a missile to the burst, 2 launches a second missile per volley, 3
/// halves the cooldown, and the per-level slots 4 to 6 add damage, health and range.
/// </summary>
public class MissilesShoot : ShootBase
{
    private Object _particleHit;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile_hit");
        // sr is inherited. Here it holds the atlas sprite that modifyBullet gives every missile.
        sr = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "projectile_missile");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_rocketeer_impact");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");

        if (!GameManager.Instance.GameStarted)
        {
            GameObject obj = (GameObject)Instantiate(_particleHit);
            Destroy(obj.GetComponent<AudioSource>());
            Destroy(obj, 0.016f);
        }
    }

    void Awake()
    {
        FireRate = 0.8f;
        Burst = 2;
        Cooldown = 1.5f;

        BulletLife = 2.5f;
        BulletSpeed = 8.0f;
        // Turns 180 degrees a second toward the target (90 per point).
        BulletHoming = 2.0f;
        BulletRecoil = 20.0f;
        BulletIntercept = false;

        TargetRange = 8.0f;
        TargetArc = 120.0f;

        Damage = 5;

        // Multishots, Multidelays and ShotOrigin stay parallel.
        Multishots.Add(0.0f);
        Multidelays.Add(0.016f);
        ShotOrigin.Add(new Vector3(0.3f, 0.5f, 0.0f));

        // Each of the two burst upgrades adds one missile, so the burst grows from 2 to 3, then to
        // 4 with both.
        if (SaveManager.Instance.GetUpgradeForUnit(2, 0) > 0)
        {
            Burst += 1;
        }

        if (SaveManager.Instance.GetUpgradeForUnit(2, 1) > 0)
        {
            Burst += 1;
        }

        // Multishot: a second missile leaves 0.1 s later, 30 degrees higher.
        if (SaveManager.Instance.GetUpgradeForUnit(2, 2) > 0)
        {
            Multishots.Add(30.0f);
            Multidelays.Add(0.1f);
            ShotOrigin.Add(new Vector3(0.3f, 0.5f, 0.0f));
        }

        // The cooldown is halved from 1.5 to 0.75 s. It is assigned, not scaled, so a change to
        // the base cooldown must be repeated here.
        if (SaveManager.Instance.GetUpgradeForUnit(2, 3) > 0)
        {
            Cooldown = 0.75f;
        }

        base.Awake();

        _shotDelay = 0.016f;
    }

    void Start()
    {
        base.Start();

        // This unit has no shield slot. With slot 4 at level 3, damage is 5 + 6 = 11.
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(2, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(2, 5);
        TargetRange += 1.0f * SaveManager.Instance.GetUpgradeForUnit(2, 6);
        gameObject.GetComponent<Entity>().ResetEntity();
    }

    void Update()
    {
    }

    void FixedUpdate()
    {
        base.FixedUpdate();
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        // The shoot animation is triggered here instead of in modifyBullet, unlike the other
        // shooters.
        gameObject.GetComponent<CharControl>().AnimateSpriteShoot();
    }

    protected override void modifyBullet(GameObject bullet)
    {
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
        Bullet b = bullet.GetComponent<Bullet>();
        b.SpriteAngle = -90.0f;
        // The sprite replaces the animation; Anim is not enabled for missiles.
        b.SprRenderer.sprite = sr;

        // A grey smoke trail behind each missile.
        ParticleSystem ps = b.ParticleSmoke;
        ParticleSystem.EmissionModule em = ps.emission;
        // The smoke system is kept: it is set to emit 12 particles a second, each living 0.8 s,
        // grey and at size 1.
        em.rate = new ParticleSystem.MinMaxCurve(12f);
        ps.startColor = new Color(0.8f, 0.8f, 0.8f, 1f);
        ps.startLifetime = 0.8f;
        ps.startSize = 1.0f;
        b.ParticleTrail.startColor = new Color(1f, 0.5f, 0f, 1f);

        // A 1 by 0.4 hit box, longer along the missile's local x.
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(1.0f, 0.4f);
        GameObject glow = bullet.transform.Find("Glow").gameObject;
        glow.SetColor(255, 128, 0, 128);
        glow.SetScale(0.8f, 0.8f, 1.0f);
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        // Size 3 is the largest impact among the shooters, and its sparks go from yellow to red as
        // they fade.
        particle.startSize = 3.0f;
        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

        ParticleSystem.TextureSheetAnimationModule tsa = particle.textureSheetAnimation;
        tsa.numTilesX = 3;
        tsa.numTilesY = 2;

        ParticleSystem.ColorOverLifetimeModule col = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>().colorOverLifetime;
        Gradient grad = new Gradient();
        grad.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.yellow, 0.0f), new GradientColorKey(Color.red, 1.0f) },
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
        response.transform.SetParent(GameObject.Find("GameStage").transform);
        response.name = "BulletDestroyParticle";

        ParticleSystem particle = response.GetComponent<ParticleSystem>();
        ModifyImpact(particle);
        particle.Play();
        particle.GetComponent<Renderer>().sortingLayerName = "Animations";
        response.AddComponent<ParticleAutoDestroy>();

        // This knockback, 5, 5 and 0.1, is stronger than the 3, 3 and 0.1 the other shooters use.
        DoKnockback(bullet.gameObject, unit, 5.0f, 5.0f, 0.1f);
    }
}
