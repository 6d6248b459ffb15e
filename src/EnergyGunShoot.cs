/*
 * Equips the energy unit with a ShootBase gun whose balls can burst. Awake sets the base stats and
 * the unique upgrades, including the burst radius _aoe, before base.Awake. Start adds shield
 * regeneration and the per-level bonuses after base.Start, then calls ResetEntity. On a hit,
 * OnUnitHit shows the impact and knockback on the struck unit. If _aoe is positive, it then
 * applies damage, impact and knockback to every other live foe within that radius.
 */
using UnityEngine;

/// <summary>
/// Weapon of the energy unit (index 5): bursts of energy balls. Upgrades: 0 makes a ball burst on
/// impact and hurt every other foe within _aoe, 1 recharges the shield, 2 raises the base damage,
/// and the per-level slots 3 to 6 add shield, damage, health and range.
/// </summary>
public class EnergyGunShoot : ShootBase
{
    private Object _particleHit;
    /// <summary>
    /// Radius of the burst in world units. Only Awake sets it, to 0 or 2.5.
    /// </summary>
    private float _aoe;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue/Energy_Bullet");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_energy_impact");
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
        FireRate = 0.3f;
        Burst = 3;
        Cooldown = 1.2f;

        BulletLife = 1.5f;
        BulletSpeed = 11.0f;
        BulletHoming = 0.0f;
        BulletRecoil = 8.0f;
        BulletIntercept = false;

        TargetRange = 7.0f;
        TargetArc = 120.0f;

        Damage = 3;

        ShotOrigin.Add(new Vector3(0.5f, -0.3f, 0.0f));

        // Explosive: 0 means the ball hurts only the unit it hits.
        _aoe = 0.0f;
        if (SaveManager.Instance.GetUpgradeForUnit(5, 0) > 0)
        {
            _aoe = 2.5f;
        }

        // Damage Up (unique): a one-off raise of the base damage.
        if (SaveManager.Instance.GetUpgradeForUnit(5, 2) > 0)
        {
            // This bonus is added before base.Awake, unlike the per-level damage added in Start.
            // With this upgrade and slot 4 at level 2, damage goes from 3 to 3 + 3 = 6 here, then
            // to 6 + 4 = 10 in Start.
            Damage += 3;
        }

        base.Awake();

        _shotDelay = 0.016f;
    }

    void Start()
    {
        base.Start();

        if (SaveManager.Instance.GetUpgradeForUnit(5, 1) > 0)
        {
            // A fixed 3, set after base.Start. The slot order differs from the other shooters:
            // here slot 3 is shield and slot 4 is damage.
            gameObject.GetComponent<Entity>().shield_regen = 3;
        }

        gameObject.GetComponent<Entity>().shield += 3 * SaveManager.Instance.GetUpgradeForUnit(5, 3);
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(5, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(5, 5);
        TargetRange += 1.0f * SaveManager.Instance.GetUpgradeForUnit(5, 6);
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

        bullet.transform.RotateAroundLocal(Vector3.forward, -90.0f * Mathf.Deg2Rad);

        Bullet bulletScript = bullet.GetComponent<Bullet>();
        bulletScript.SpriteAngle = -90.0f;
        bulletScript.Anim.enabled = true;
        bulletScript.Anim.runtimeAnimatorController = _bulletAnimator;
        bulletScript.ParticleSmoke.Stop();
        bulletScript.ParticleSmoke.Clear();
        bulletScript.ParticleTrail.startColor = new Color(0.5f, 0.5f, 1.0f, 1.0f);
        gameObject.GetComponent<CharControl>().AnimateSpriteShoot();

        GameObject glow = bullet.transform.Find("Glow").gameObject;
        glow.SetColor(128, 128, 255, 128);
        glow.SetScale(1.2f, 1.2f, 1.0f);
        // The ball's hit box is set to 0.6 by 0.6. Its glow is tinted and scaled but, unlike the
        // other shooters', not moved.
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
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
            new GradientColorKey[] { new GradientColorKey(Color.blue, 0.0f), new GradientColorKey(Color.white, 1.0f) },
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
        // The struck unit gets only the effect and the knockback here; this method deals no damage
        // to it.
        impact(bullet.gameObject, unit);
        DoKnockback(bullet.gameObject, unit, 3.0f, 3.0f, 0.1f);

        if (_aoe <= 0)
        {
            return;
        }

        // The burst: every other foe within _aoe of the ball takes the ball's damage.
        foreach (Collider2D c in Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), _aoe, TargetFunctions.getTargetMask(gameObject)))
        {
            Entity entity = c.GetComponent<Entity>();
            // The unit handled above is excluded so one ball does not hit it twice, and colliders
            // without a live, enabled Entity are skipped.
            if (c.gameObject != unit && entity != null && entity.enabled && !entity.IsDead())
            {
                entity.TakeDamage(bullet.Damage, bullet, gameObject);
                impact(bullet.gameObject, c.gameObject);
                DoKnockback(bullet.gameObject, c.gameObject, 3.0f, 3.0f, 0.1f);
            }
        }
    }

    private void impact(GameObject bullet, GameObject unit)
    {
        // Unlike the other shooters, the effect is parented to the unit and placed at its sprite
        // offset, so it follows that unit. Only its rotation comes from the bullet.
        GameObject response = Instantiate(_particleHit, unit.transform.position, bullet.transform.rotation) as GameObject;
        response.transform.SetParent(unit.transform);
        response.transform.localPosition = unit.getSpriteOffset();
        response.name = "BulletDestroyParticle";

        ParticleSystem particle = response.GetComponent<ParticleSystem>();
        ModifyImpact(particle);
        particle.Play();
        particle.GetComponent<Renderer>().sortingLayerName = "Animations";
        response.AddComponent<ParticleAutoDestroy>();
    }
}
