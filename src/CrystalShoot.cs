/*
 * Fires a lobbed energy bomb that explodes over an area. modifyBullet swaps the bullet sprite,
 * makes its collision controller bounce under gravity against obstacle and destructible layers,
 * and kicks it upward. Hitting a unit or destructible sets the bullet's HP to 0 and calls
 * energyBlast. energyBlast damages and knocks back every entity within _aoe on the target mask,
 * attaches an impact to each and spawns one blast effect scaled by _expScale; a destroyed bullet
 * also calls it. Being hit by another bullet only grows the bomb and tints it.
 */
using UnityEngine;

public class CrystalShoot : ShootBase
{
    /// <summary>
    /// _aoe is the blast radius and _expScale the blast effect's scale. Upgrade slot 0 raises them
    /// together from 2 and 0.35 to 4 and 0.75.
    /// </summary>
    private float _aoe;
    private float _expScale;
    private Object _particleHit;
    private Object _particleBlast;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
        sr = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "bomb_projectile");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_rocketeer_impact");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
        _particleBlast = AssetManager.Instance.Load("CrystalBlast");

        // Before the game starts, both the hit and blast prefabs are instantiated once with their
        // audio removed, then destroyed after 0.016 s.
        if (!GameManager.Instance.GameStarted)
        {
            GameObject obj = (GameObject)Instantiate(_particleHit);
            Destroy(obj.GetComponent<AudioSource>());
            Destroy(obj, 0.016f);

            GameObject obj2 = (GameObject)Instantiate(_particleBlast);
            Destroy(obj2.GetComponent<AudioSource>());
            Destroy(obj2, 0.016f);
        }
    }

    void Awake()
    {
        FireRate = 0.75f;
        Burst = 2;
        Cooldown = 1.25f;

        BulletLife = 4.0f;
        BulletSpeed = 8.0f;
        BulletHoming = 0.0f;
        BulletHP = 1;
        BulletIntercept = true;

        TargetRange = 7.0f;
        TargetArc = 120.0f;

        Damage = 3;

        ShotOrigin.Add(new Vector3(0.0f, 0.0f, 0.0f));

        _aoe = 2.0f;
        _expScale = 0.35f;
        if(SaveManager.Instance.GetUpgradeForUnit(9, 0) > 0)
        {
            _aoe = 4.0f;
            _expScale = 0.75f;
        }

        if (SaveManager.Instance.GetUpgradeForUnit(9, 1) > 0)
        {
            // Slots 1 and 2 each add one shot to the burst, so Burst ranges from 2 to 4.
            Burst += 1;
        }

        if (SaveManager.Instance.GetUpgradeForUnit(9, 2) > 0)
        {
            Burst += 1;
        }

        if (SaveManager.Instance.GetUpgradeForUnit(9, 3) > 0)
        {
            // Slot 3 replaces the base damage rather than adding to it. Start then adds 2 per
            // level of slot 4, so slot 3 plus level 2 gives 8 + 4 = 12.
            Damage = 8;
        }

        base.Awake();

        _shotDelay = 0.016f;
    }

    void Start()
    {
        base.Start();

        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(9, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(9, 5);
        TargetRange += 1.0f * SaveManager.Instance.GetUpgradeForUnit(9, 6);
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
        // Stop the bullet particle
        Bullet b = bullet.GetComponent<Bullet>();
        b.ParticleSmoke.Stop();
        b.ParticleSmoke.Clear();
        b.ParticleTrail.Stop();
        b.ParticleTrail.Clear();

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        bullet.GetComponent<SpriteRenderer>().sprite = sr;
        bullet.SetScale(0.25f, 0.25f, 1.0f);
        Vector2 size = bullet.GetComponent<SpriteRenderer>().sprite.bounds.size;
        // BoxCollider2D size is in local units, so this 3 by 3 box is scaled with the bullet's
        // transform.
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(3.0f, 3.0f);

        bullet.transform.RotateAroundLocal(Vector3.forward, -90.0f * Mathf.Deg2Rad);
        bullet.GetComponent<Bullet>().SpriteAngle = -90.0f;

        gameObject.GetComponent<CharControl>().AnimateSpriteShoot();

        // Lobbed like a grenade
        // Glow
        GameObject glow = bullet.transform.Find("Glow").gameObject;
        glow.SetColor(128, 255, 0, 128);
        glow.SetScale(3.0f, 3.0f, 1.0f);

        // Make the collsion lander behave like a ball
        CollisionControl2D cc = bullet.GetComponent<CollisionControl2D>();
        // The collision mask is built from the Obstacles and Destructibles layer bits, one bit per
        // layer.
        int mask = 1 << LayerMask.NameToLayer("Obstacles");
        mask |= 1 << LayerMask.NameToLayer("Destructibles");
        cc.CollisionMask = mask;
        cc.bounce = 1.0f;
        cc.friction = 0.3f;
        cc.setUseGravity(true);
        cc.jumpHeight = 3.0f;
        cc.timeToApex = 0.5f;
        // calculateGravity runs after jumpHeight and timeToApex are set, and jumpVelocity is read
        // after it; the upward kick is 70 percent of that velocity.
        cc.calculateGravity();
        cc.AddVelocity(new Vector3(0.0f, cc.jumpVelocity * 0.7f, 0.0f));
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // HP is zeroed before the blast, on a unit hit and on a destructible hit alike.
        bullet.HP = 0;
        energyBlast(bullet);
    }

    public override void OnDestHit(Bullet bullet, GameObject cover)
    {
        bullet.HP = 0;
        energyBlast(bullet);
    }

    public override void OnBulletHit(Bullet bullet, GameObject target)
    {
        // Each bullet hit adds 0.5 to the scale and sets green and blue to 255 × HP / BulletHP,
        // truncated. With HP 1 of 2 the colour is (255, 127, 127), and at HP 0 it is pure red.
        bullet.gameObject.SetScale(bullet.transform.localScale.x + 0.5f, bullet.transform.localScale.y + 0.5f, 1.0f);
        bullet.gameObject.SetColor(255, (int)(255.0f * ((float)bullet.HP / (float)BulletHP)), (int)(255.0f * ((float)bullet.HP / (float)BulletHP)), 255);
    }

    public override void OnBulletDestroyed(Bullet bullet)
    {
        energyBlast(bullet);
    }

    private void energyBlast(Bullet bullet)
    {
        // Every collider on the shooter's target mask within _aoe of the bomb is considered; those
        // without an Entity are skipped.
        Collider2D[] hit = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), _aoe, TargetFunctions.getTargetMask(gameObject));
        foreach (Collider2D obj in hit)
        {
            if (obj.GetComponent<Entity>() != null)
            {
                obj.GetComponent<Entity>().TakeDamage(bullet.Damage, bullet, gameObject);

                // The impact is spawned at the shooter, then parented to the hit object and moved
                // to its sprite offset. As a result it plays on the damaged entity and moves with
                // it.
                GameObject response = Instantiate(_particleHit, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
                response.transform.SetParent(obj.transform);
                response.transform.localPosition = obj.gameObject.getSpriteOffset();

                response.name = "BulletDestroyParticle";
                ParticleSystem particle = response.GetComponent<ParticleSystem>();

                ModifyImpact(particle);

                particle.Play();

                ParticleSystemRenderer pr = particle.GetComponent<ParticleSystemRenderer>();
                pr.sortingLayerName = "Animations";

                response.AddComponent<ParticleAutoDestroy>();

                // Knockback is applied from the bomb's position to each entity in range.
                DoKnockback(bullet.gameObject, obj.gameObject, 6.0f, 6.0f, 0.1f);
            }
        }

        // Each call spawns one blast effect at the bomb position, drawn on the Characters layer
        // with sorting order -1.
        GameObject energyParticle = Instantiate(_particleBlast, bullet.transform.position, bullet.transform.rotation) as GameObject;
        energyParticle.name = "EnergyBlastParticle";
        energyParticle.SetScale(_expScale, _expScale, _expScale);

        ParticleSystem energy = energyParticle.GetComponent<ParticleSystem>();
        energy.Play();

        ParticleSystemRenderer r = energy.GetComponent<ParticleSystemRenderer>();
        r.sortingLayerName = "Characters";
        r.sortingOrder = -1;
        energyParticle.AddComponent<ParticleAutoDestroy>();
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        // This uses a 2 by 3 texture sheet, and the sparks stay white while fading to transparent.
        particle.startSize = 3.0f;
        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

        ParticleSystem.TextureSheetAnimationModule tsa = particle.textureSheetAnimation;
        tsa.numTilesX = 2;
        tsa.numTilesY = 3;

        ParticleSystem sparks = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();

        ParticleSystem.ColorOverLifetimeModule col = sparks.colorOverLifetime;
        Gradient grad = new Gradient();
        grad.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
        );
        col.color = new ParticleSystem.MinMaxGradient(grad);
    }
}
