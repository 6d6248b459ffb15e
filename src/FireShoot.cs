using UnityEngine;

/// <summary>
/// Weapon of the fire unit (index 8): a short-range flame, a fan of short-lived fire puffs per
/// volley. Upgrades: 0 lets a puff burn through one more foe, 1 adds a volley to the burst, 2 makes
/// a puff burst and burn every other foe within _aoe, and the per-level slots 3 to 6 add damage, a
/// shorter cooldown, health and range.
/// </summary>
public class FireShoot : ShootBase
{
    private Object _particleHit;
    private float _aoe;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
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
        FireRate = 0.15f;
        Burst = 5;
        Cooldown = 1.2f;

        // About 3.6 units of flight: the flame dies out just past the target range.
        BulletLife = 0.3f;
        BulletSpeed = 12.0f;
        BulletHoming = 0.0f;
        BulletRecoil = 6.0f;
        BulletIntercept = false;
        BulletHP = 1;

        TargetRange = 3.5f;
        TargetArc = 120.0f;

        Damage = 2;

        // Three puffs leave together (no Multidelays) in a 20 degree fan.
        Multishots.Add(-10.0f);
        Multishots.Add(0.0f);
        Multishots.Add(10.0f);
        ShotOrigin.Add(new Vector3(0.6f, -0.4f, 0.0f));
        ShotOrigin.Add(new Vector3(0.6f, -0.4f, 0.0f));
        ShotOrigin.Add(new Vector3(0.6f, -0.4f, 0.0f));

        if (SaveManager.Instance.GetUpgradeForUnit(8, 0) > 0)
        {
            BulletHP = 2;
        }

        if (SaveManager.Instance.GetUpgradeForUnit(8, 1) > 0)
        {
            Burst += 1;
        }

        _aoe = 0.0f;
        if (SaveManager.Instance.GetUpgradeForUnit(8, 2) > 0)
        {
            _aoe = 1.5f;
        }

        base.Awake();

        _shotDelay = 0.016f;
    }

    void Start()
    {
        base.Start();

        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(8, 3);
        Cooldown -= 0.08f * SaveManager.Instance.GetUpgradeForUnit(8, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(8, 5);
        TargetRange += 1.0f * SaveManager.Instance.GetUpgradeForUnit(8, 6);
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
        gameObject.GetComponent<CharControl>().AnimateSpriteShoot();
    }

    protected override void modifyBullet(GameObject bullet)
    {
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.3f);

        Bullet b = bullet.GetComponent<Bullet>();
        b.SprRenderer.sprite = null;

        // The flame is drawn by its smoke alone: dense, short-lived orange puffs.
        ParticleSystem ps = b.ParticleSmoke;
        ParticleSystem.EmissionModule em = ps.emission;
        em.rate = new ParticleSystem.MinMaxCurve(40f);
        ps.startColor = new Color(1f, 0.45f, 0f, 1f);
        ps.startLifetime = 0.25f;
        ps.startSize = 1.2f;
        b.ParticleTrail.Stop();
        b.ParticleTrail.Clear();

        bullet.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        GameObject glow = bullet.transform.Find("Glow").gameObject;
        glow.SetColor(255, 96, 0, 128);
        glow.SetScale(1.5f, 1.5f, 1.0f);
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        particle.startSize = 1.5f;
        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

        ParticleSystem.TextureSheetAnimationModule tsa = particle.textureSheetAnimation;
        tsa.numTilesX = 2;
        tsa.numTilesY = 3;

        ParticleSystem.ColorOverLifetimeModule col = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>().colorOverLifetime;
        Gradient grad = new Gradient();
        grad.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.yellow, 0.0f), new GradientColorKey(Color.red, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
        );
        col.color = new ParticleSystem.MinMaxGradient(grad);
    }

    /// <summary>
    /// A flame that runs out simply fades; it leaves no impact.
    /// </summary>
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

        DoKnockback(bullet.gameObject, unit, 2.0f, 2.0f, 0.1f);

        if (_aoe <= 0)
        {
            return;
        }

        // Explosive: the other foes within _aoe of the puff burn too.
        foreach (Collider2D c in Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), _aoe, TargetFunctions.getTargetMask(gameObject)))
        {
            Entity entity = c.GetComponent<Entity>();
            if (c.gameObject != unit && entity != null && entity.enabled && !entity.IsDead())
            {
                entity.TakeDamage(bullet.Damage, bullet, gameObject);
            }
        }
    }
}
