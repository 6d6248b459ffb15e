using UnityEngine;

/// <summary>
/// Weapon of the razor unit (index 11): a melee slash. Each volley fires no bullet; the slash
/// hurts and knocks back every foe within TargetRange of the unit. Upgrades: 0 raises the jump,
/// 1 widens the reach, 2 adds a slash to the burst, and the per-level slots 3 to 6 give a shorter
/// cooldown, damage, health and shield.
/// </summary>
public class RazorSlash : ShootBase
{
    private Object _particleHit;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");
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
        FireRate = 0.35f;
        Burst = 2;
        Cooldown = 0.9f;

        // No bullet flies; these only matter to code that reads the weapon's stats.
        BulletLife = 0.2f;
        BulletSpeed = 0.0f;
        BulletHoming = 0.0f;
        BulletIntercept = false;

        TargetRange = 2.5f;
        TargetArc = 180.0f;

        Damage = 6;

        ShotOrigin.Add(new Vector3(0.5f, 0.0f, 0.0f));

        if (SaveManager.Instance.GetUpgradeForUnit(11, 1) > 0)
        {
            TargetRange += 1.0f;
        }

        if (SaveManager.Instance.GetUpgradeForUnit(11, 2) > 0)
        {
            Burst += 1;
        }

        base.Awake();

        _shotDelay = 0.1f;
    }

    void Start()
    {
        base.Start();

        // Jump Up: CollisionControl2D derives the jump velocity from jumpHeight.
        if (SaveManager.Instance.GetUpgradeForUnit(11, 0) > 0)
        {
            CollisionControl2D cc = gameObject.GetComponent<CollisionControl2D>();
            cc.jumpHeight += 2.0f;
            cc.calculateGravity();
        }

        Cooldown -= 0.08f * SaveManager.Instance.GetUpgradeForUnit(11, 3);
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(11, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(11, 5);
        gameObject.GetComponent<Entity>().shield += 3 * SaveManager.Instance.GetUpgradeForUnit(11, 6);
        gameObject.GetComponent<Entity>().ResetEntity();
    }

    void Update()
    {
    }

    void FixedUpdate()
    {
        base.FixedUpdate();
    }

    /// <summary>
    /// Only a foe with health left is slashed; the slash lands _shotDelay later.
    /// </summary>
    protected override bool doShots()
    {
        if (_currentTarget == null)
        {
            return false;
        }

        Entity target = _currentTarget.GetComponent<Entity>();
        if (target == null || target.GetHealth() <= 0)
        {
            return false;
        }

        OnBeforeShoot(ShotOrigin[0]);
        LeanTween.delayedCall(gameObject, _shotDelay, () => {
            slash();
        });
        return true;
    }

    public override void OnBeforeShoot(Vector3 origin)
    {
        gameObject.GetComponent<CharControl>().AnimateSpriteShoot();
    }

    private void slash()
    {
        if (gameObject.GetComponent<Entity>().IsDead())
        {
            return;
        }

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        // One harmless bullet stands for the blade in every TakeDamage call of this slash.
        Bullet blade = null;
        Vector2 centre = new Vector2(gameObject.transform.position.x + _spriteOffset.x, gameObject.transform.position.y + _spriteOffset.y);
        foreach (Collider2D c in Physics2D.OverlapCircleAll(centre, TargetRange, TargetFunctions.getTargetMask(gameObject)))
        {
            Entity entity = c.GetComponent<Entity>();
            if (entity == null || !entity.enabled || entity.IsDead())
            {
                continue;
            }

            if (blade == null)
            {
                blade = ShootBase.CreateDummy(gameObject);
            }
            entity.TakeDamage(TotalDamage(), blade, gameObject);

            GameObject response = Instantiate(_particleHit, c.transform.position, c.transform.rotation) as GameObject;
            response.transform.SetParent(c.transform);
            response.transform.localPosition = c.gameObject.getSpriteOffset();
            response.name = "BulletDestroyParticle";
            ParticleSystem particle = response.GetComponent<ParticleSystem>();
            ModifyImpact(particle);
            particle.Play();
            particle.GetComponent<Renderer>().sortingLayerName = "Animations";
            response.AddComponent<ParticleAutoDestroy>();

            DoKnockback(gameObject, c.gameObject, 6.0f, 6.0f, 0.1f);
        }
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        particle.startSize = 3.0f;
        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

        ParticleSystem.TextureSheetAnimationModule tsa = particle.textureSheetAnimation;
        tsa.numTilesX = 3;
        tsa.numTilesY = 3;

        ParticleSystem.ColorOverLifetimeModule col = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>().colorOverLifetime;
        Gradient grad = new Gradient();
        grad.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
        );
        col.color = new ParticleSystem.MinMaxGradient(grad);
    }
}
