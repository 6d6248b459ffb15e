/*
 * Sets up a unit that lobs bouncing projectiles under gravity and drops a flame wherever they
 * bounce. preloadVirtual loads audio, the animator, impact assets and the fire prefabs, and Awake
 * and Start set stats and add saved upgrade levels. modifyBullet turns each bullet into a
 * gravity-driven bouncer with its own collision mask. OnBulletBounce then spends one HP per bounce
 * and spawns a flame through createFire. Each flame points back at this component through its
 * Source field.
 */
using UnityEngine;

public class GoblynShoot : ShootBase
{
    private UnityEngine.Object _particleHit;
    private UnityEngine.Object _particleBlast;
    private UnityEngine.Object _flameSpawn;
    public float FlameDuration = 1.5f;
    public int FlameDamage = 2;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_pumpkin/Pumpkin_Bullet");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_green_impact");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
        _particleBlast = AssetManager.Instance.Load("FireBlast");
        _flameSpawn = AssetManager.Instance.Load("FlameSpawn");

        // Before the game starts, the hit and blast particles each get a warm-up copy that has no
        // AudioSource and lives about one frame (0.016 s).
        if (!GameManager.Instance.GameStarted)
        {
            //Preload Particle
            GameObject hitCopy;
            hitCopy = (GameObject)Instantiate(_particleHit);
            Destroy(hitCopy.GetComponent<AudioSource>());
            Destroy(hitCopy, 0.016f);

            GameObject blastCopy;
            blastCopy = (GameObject)Instantiate(_particleBlast);
            Destroy(blastCopy.GetComponent<AudioSource>());
            Destroy(blastCopy, 0.016f);
        }
    }

    // Use this for initialization
    void Awake()
    {
        FireRate = 1.2f;
        Burst = 2;
        Cooldown = 2f;
        BulletLife = 2f;
        BulletSpeed = 8f;
        BulletHoming = 0f;
        BulletHP = 2;
        BulletIntercept = true;
        TargetRange = 6f;
        TargetArc = 120f;
        Damage = 3;
        ShotOrigin.Add(new Vector3(0f, 0f, 0f));

        // The flame upgrades stack. With slots 0 and 2 both owned, FlameDamage is 2 + 5 + 3 = 10,
        // and slot 1 doubles FlameDuration from 1.5 to 3 s.
        if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GOBLYN, 0) > 0)
        {
            FlameDamage += 5;
        }

        if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GOBLYN, 1) > 0)
        {
            FlameDuration = 3f;
        }

        if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GOBLYN, 2) > 0)
        {
            FlameDamage += 3;
        }

        //Clay Off
        if(SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GOBLYN, 3) > 0)
        {
            // Slot 3's level is added to both HP and lifetime. At level 2, BulletHP goes from 2 to
            // 4 and BulletLife from 2 to 4 s, and since each bounce costs one HP, more bounces are
            // spent before HP runs out.
            BulletHP += SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GOBLYN, 3);
            BulletLife += SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GOBLYN, 3);
        }

        // _shotDelay is set after base.Awake, so this value overwrites anything assigned there.
        base.Awake();
        _shotDelay = 0.08f;
    }

    // Use this for initialization
    void Start()
    {
        // After base.Start, slot 4 adds 2 damage per level and slot 5 adds 3 health per level.
        // Slot 6 cuts both Cooldown and FireRate by 0.08 per level, so level 3 gives a Cooldown of
        // 1.76 and a FireRate of 0.96.
        base.Start();
        //Modify Stats
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GOBLYN, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GOBLYN, 5);
        Cooldown -= 0.08f * SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GOBLYN, 6);
        FireRate -= 0.08f * SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GOBLYN, 6);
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

    public override void OnBeforeShoot(Vector3 origin)
    {
        gameObject.GetComponent<CharControl>().AnimateSpriteShoot();
    }

    protected override void modifyBullet(GameObject bullet)
    {
        Bullet bulletScript = bullet.GetComponent<Bullet>();

        //Trail
        var trail = bulletScript.ParticleTrail;
        // Both particle effects are stopped and cleared, so only the animator-driven sprite and
        // the glow remain visible.
        trail.Stop();
        trail.Clear();

        //Smoke
        var smoke = bulletScript.ParticleSmoke;
        smoke.Stop();
        smoke.Clear();

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        bulletScript.SprRenderer.sprite = null;
        bulletScript.Anim.enabled = true;
        bulletScript.Anim.runtimeAnimatorController = _bulletAnimator;

        //Modify Bullet Stats
        GOMacros.SetScale(bullet, 1f, 1f, 1f);
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(0.7f, 0.7f);
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
        bullet.GetComponent<Bullet>().SpriteAngle = -90f;
        GameObject glow = bullet.transform.Find("Glow").gameObject;
        GOMacros.SetColor(glow, 255, 0, 0, 128);
        GOMacros.SetScale(glow, 1f, 1f, 1f);

        CollisionControl2D bulletCollision = bullet.GetComponent<CollisionControl2D>();
        // The mask is built by shifting 1 left by each layer index and OR-ing the results, so it
        // holds exactly the Obstacles and Destructibles bits.
        int newExcMask = 1 << LayerMask.NameToLayer("Obstacles");
        newExcMask |= 1 << LayerMask.NameToLayer("Destructibles");
        bulletCollision.CollisionMask = newExcMask;
        bulletCollision.bounce = 0.75f;
        bulletCollision.friction = 0.05f;
        bulletCollision.setUseGravity(true);
        // jumpHeight and timeToApex are set before calculateGravity, and jumpVelocity is read only
        // after that call. 55% of it is added upward, so the shot starts with an upward lift.
        bulletCollision.jumpHeight = 3f;
        bulletCollision.timeToApex = 0.5f;
        bulletCollision.calculateGravity();
        bulletCollision.AddVelocity(new Vector3(0f, (bulletCollision.jumpVelocity * 0.55f), 0f));
        if(bullet.GetComponent<CollisionControl2D>().GetVelocity().x < 0f)
        {
            bullet.GetComponent<SpriteRenderer>().flipY = true;
        }
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
    }

    public override void OnDestHit(Bullet bullet, GameObject cover)
    {
    }

    public override void OnBulletHit(Bullet bullet, GameObject target)
    {
    }

    public override void OnBulletDestroyed(Bullet bullet)
    {
    }

    /// <summary>
    /// At the base BulletHP of 2, a bullet's HP reaches 0 on its second bounce.
    /// </summary>
    public override void OnBulletBounce(Bullet bullet)
    {
        bullet.HP -= 1;
        createFire(bullet);
    }

    /// <summary>
    /// This uses the same impact styling as the other energy shooters: size 3, the green material,
    /// a 3 by 2 sheet, and Sparks alpha fading from 1 to 0.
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

    /// <summary>
    /// Every flame from one call shares a random Id between 0 and 100. The loop bound is 1, so it
    /// runs once with i = 0: the flame sits at the bullet's position and its activation delay is 0
    /// s.
    /// </summary>
    private void createFire(Bullet bullet)
    {
        Vector3 origin = bullet.transform.position;
        float id = Random.Range(0f, 100f);
        for (int i = 0; i < 1; i++)
        {
            var position = origin + new Vector3(0f, 1f * i, 0f);
            // default(Quaternion) is all zeros rather than identity, and the rotation is set
            // explicitly to -90 degrees about z just after.
            GameObject flame = (GameObject)Instantiate(_flameSpawn,
                position,
                default(Quaternion),
                GameObject.Find("GameStage").transform);
            flame.GetComponent<FlamePassive>().Source = this;
            flame.GetComponent<FlamePassive>().Id = id;
            flame.transform.localEulerAngles = new Vector3(0f, 0f, -90f);

            // The flame stays inactive while its launch velocity is added. The int overload of
            // Random.Range excludes its maximum, so with slot 0 the flame flies up at 12 with x
            // from -9 to 8, and otherwise up at 4 with x from -3 to 2.
            flame.SetActive(false);
            if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GOBLYN, 0) > 0)
            {
                flame.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(Random.Range(-9, 9), 12f, 0f));
            }
            else
            {
                flame.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(Random.Range(-3, 3), 4f, 0f));
            }


            LeanTween.delayedCall(flame, i * 0.16f, () =>         //Need to wait for burst to finish or damagetext hangs!
            {
                flame.SetActive(true);
            });
        }
    }


    /// <summary>
    /// Spawns the inherited _enemyImpact effect at source's position under GameStage and scales it
    /// uniformly. Nothing happens without GameStage, and the particle steps are skipped if the
    /// prefab has no ParticleSystem.
    /// </summary>
    public void explodeParticle(GameObject source, float scale)
    {
        if (GameObject.Find("GameStage"))
        {
            GameObject go_particle = Instantiate(_enemyImpact as GameObject, source.transform.position, default(Quaternion));
            go_particle.transform.SetParent(GameObject.Find("GameStage").transform);
            go_particle.name = "BulletDestroyParticle";

            // Setup the particle system.
            ParticleSystem _particleDestroy = go_particle.GetComponent<ParticleSystem>();
            if (_particleDestroy)
            {
                _particleDestroy.Play();
                _particleDestroy.GetComponent<Renderer>().sortingLayerName = "Animations";
                go_particle.AddComponent<ParticleAutoDestroy>();
                GOMacros.SetScale(go_particle, scale, scale, scale);
            }
        }
    }
}
