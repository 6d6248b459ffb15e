/*
 * Configures a burst-firing unit weapon on top of ShootBase. Awake sets fixed stats and, from
 * saved upgrade levels for unit 1, bullet HP and extra shot angles, then calls base.Awake; Start
 * adds per-level bonuses to damage, cooldown, health and range. preloadVirtual loads the audio,
 * animator, impact material and hit prefab. modifyBullet restyles every fired bullet, and
 * OnUnitHit spawns the hit particle, styles it through ModifyImpact and knocks the unit back.
 * Timed-out bullets are hidden rather than destroyed here.
 */
using UnityEngine;

public class AssaultRifleShoot : ShootBase
{
    private Object _particleHit;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/rifle");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/rifle_hit");
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_green_impact");
        _particleHit = AssetManager.Instance.Load("Particles/AlienImpact");

        // Before the game starts, one copy of the hit prefab is instantiated with its AudioSource
        // removed, and it is destroyed 0.016 s later.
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
        Burst = 3;
        Cooldown = 0.6f;

        BulletLife = 1.2f;
        BulletSpeed = 10.0f;
        BulletHoming = 0.0f;
        BulletRecoil = 10.0f;
        BulletIntercept = false;

        TargetRange = 6.0f;
        TargetArc = 90.0f;

        Damage = 2;

        // ShotOrigin and Multishots are filled in step, so each angle added below gets its own
        // origin at the same index.
        ShotOrigin.Add(new Vector3(0.6f, -0.6f, 0.0f));
        Multishots.Add(0.0f);

        if (SaveManager.Instance.GetUpgradeForUnit(1, 0) > 0)
        {
            BulletHP = 2;
        }

        if (SaveManager.Instance.GetUpgradeForUnit(1, 1) > 0)
        {
            Multishots.Add(25.0f);
            ShotOrigin.Add(new Vector3(0.6f, -0.6f, 0.0f));
        }

        if (SaveManager.Instance.GetUpgradeForUnit(1, 2) > 0)
        {
            // Inserting at index 0 instead of adding keeps the angles in ascending order. With
            // both upgrades the list is [-25, 0, 25], with three matching origins.
            Multishots.Insert(0, -25.0f);
            ShotOrigin.Insert(0, new Vector3(0.6f, -0.6f, 0.0f));
        }

        base.Awake();

        // This is assigned after base.Awake, so this value is the one left in place once that call
        // returns.
        _shotDelay = 0.016f;
    }

    void Start()
    {
        base.Start();

        // Each bonus scales linearly with its upgrade level. For example, level 3 gives Damage 2 +
        // 6 = 8, and level 4 of the next slot gives Cooldown 0.6 - 0.32 = 0.28.
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(1, 3);
        Cooldown -= 0.08f * SaveManager.Instance.GetUpgradeForUnit(1, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(1, 5);
        TargetRange += 1.0f * SaveManager.Instance.GetUpgradeForUnit(1, 6);
        // ResetEntity comes after the health bonus, so it runs on the raised value.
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

        // RotateAroundLocal takes radians, hence the Deg2Rad conversion; SpriteAngle records the
        // same -90 degrees.
        bullet.transform.RotateAroundLocal(Vector3.forward, -90.0f * Mathf.Deg2Rad);

        Bullet bulletScript = bullet.GetComponent<Bullet>();
        bulletScript.SpriteAngle = -90.0f;
        bulletScript.Anim.enabled = true;
        bulletScript.Anim.runtimeAnimatorController = _bulletAnimator;
        // The smoke and trail systems are stopped and cleared, so neither effect plays on this
        // bullet.
        bulletScript.ParticleSmoke.Stop();
        bulletScript.ParticleSmoke.Clear();
        bulletScript.ParticleTrail.Stop();
        bulletScript.ParticleTrail.Clear();
        gameObject.GetComponent<CharControl>().AnimateSpriteShoot();

        // Glow
        GameObject glow = bullet.transform.Find("Glow").gameObject;
        glow.transform.localPosition = new Vector3(0.5f, 0.0f, 0.0f);
        glow.SetColor(255, 171, 0, 128);
        glow.SetScale(0.8f, 0.8f, 1.0f);
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        particle.startSize = 2.3f;
        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

        // Tiles of 3 by 2 give the impact texture sheet six frames.
        ParticleSystem.TextureSheetAnimationModule tsa = particle.textureSheetAnimation;
        tsa.numTilesX = 3;
        tsa.numTilesY = 2;

        ParticleSystem sparks = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
        // Sparks shrink to 60 percent of their current size and stay yellow while their alpha
        // fades from 1 to 0 over their lifetime.
        sparks.startSize = sparks.startSize * 0.6f;

        ParticleSystem.ColorOverLifetimeModule col = sparks.colorOverLifetime;
        Gradient grad = new Gradient();
        grad.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.yellow, 0.0f), new GradientColorKey(Color.yellow, 1.0f) },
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
        // The impact is parented under the object named GameStage, which is looked up by name on
        // every hit. ModifyImpact runs before Play, so the effect starts with this weapon's look.
        GameObject response = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
        response.transform.SetParent(GameObject.Find("GameStage").transform);

        response.name = "BulletDestroyParticle";
        ParticleSystem particle = response.GetComponent<ParticleSystem>();

        ModifyImpact(particle);

        particle.Play();

        ParticleSystemRenderer pr = particle.GetComponent<ParticleSystemRenderer>();
        pr.sortingLayerName = "Animations";

        response.AddComponent<ParticleAutoDestroy>();

        DoKnockback(bullet.gameObject, unit, 3.0f, 3.0f, 0.1f);
    }
}
