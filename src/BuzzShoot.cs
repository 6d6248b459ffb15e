/*
 * Drives a bouncing energy weapon. Each bullet that hits a unit spawns an impact, swaps to the
 * bolt animation, and is redirected by chainBounce toward a random nearby target it has not hit
 * before. When upgrade slot 2 of unit 10 is owned and a search uses all five picks, the bullet is
 * sent back toward the shooter and recorded in _returning. Update watches those bullets and, once
 * one comes within 2.25 units of the shooter, bounces it on again. All redirection runs through
 * LeanTween delayed calls on this game object.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuzzShoot : ShootBase
{
    private Object _particleHit;
    /// <summary>
    /// This is used as a set of bullets heading back to the shooter; every stored value is true.
    /// </summary>
    private Dictionary<Bullet, bool> _returning = new Dictionary<Bullet, bool>();
    /// <summary>
    /// Radius of the bounce search circle in chainBounce: 4, or 8 with upgrade slot 1.
    /// </summary>
    private float _aoe;
    private RuntimeAnimatorController _ball;
    private RuntimeAnimatorController _bolt;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");
        _bolt = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/buzz_bolt/Buzz_Bolt");
        _ball = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/buzz_bolt/Buzz_Ball");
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
        FireRate = 0.8f;
        Burst = 2;
        Cooldown = 1.5f;

        BulletLife = 4.0f;
        BulletSpeed = 15.0f;
        BulletHoming = 0.0f;
        BulletIntercept = false;
        BulletHP = 2;

        TargetRange = 9.0f;
        TargetArc = 120.0f;

        Damage = 4;

        Multishots.Add(0.0f);
        ShotOrigin.Add(new Vector3(0.5f, 0.6f, 0.0f));

        if (SaveManager.Instance.GetUpgradeForUnit(10, 0) > 0)
        {
            // The second shot gets a 5 degree angle and a higher origin, keeping Multishots and
            // ShotOrigin the same length.
            Multishots.Add(5.0f);
            ShotOrigin.Add(new Vector3(0.5f, 0.9f, 0.0f));
        }

        _aoe = 4.0f;
        if (SaveManager.Instance.GetUpgradeForUnit(10, 1) > 0)
        {
            _aoe = 8.0f;
        }

        if (SaveManager.Instance.GetUpgradeForUnit(10, 3) > 0)
        {
            // BulletHP grows by the whole upgrade level, so level 2 takes it from 2 to 4.
            BulletHP += SaveManager.Instance.GetUpgradeForUnit(10, 3);
        }

        base.Awake();

        // This is set after base.Awake, so this 0.2 s delay is what stays in effect after that
        // call.
        _shotDelay = 0.2f;
    }

    void Start()
    {
        base.Start();

        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(10, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(10, 5);
        // Health and shield each gain 3 per upgrade level before ResetEntity runs on the new
        // values.
        gameObject.GetComponent<Entity>().shield += 3 * SaveManager.Instance.GetUpgradeForUnit(10, 6);
        gameObject.GetComponent<Entity>().ResetEntity();
    }

    void Update()
    {
        Bullet remove = null;
        // Only the first returning bullet found within 2.25 units of the shooter is handled per
        // frame; any others wait for later frames.
        foreach (Bullet bullet in _returning.Keys)
        {
            if (bullet != null && bullet.gameObject.getDistanceTo(gameObject) <= 2.25f)
            {
                remove = bullet;
                // Passing null as unit means no object is excluded as the one just hit.
                chainBounce(bullet, null);
                break;
            }
        }

        if(remove != null)
        {
            // Removal happens after the loop because changing a Dictionary while enumerating its
            // keys throws InvalidOperationException.
            _returning.Remove(remove);
        }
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
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        bullet.transform.RotateAroundLocal(Vector3.forward, -90.0f * Mathf.Deg2Rad);

        Bullet bulletScript = bullet.GetComponent<Bullet>();
        bulletScript.SpriteAngle = -90.0f;
        bulletScript.Anim.enabled = true;
        bulletScript.Anim.runtimeAnimatorController = _ball;
        bulletScript.ParticleSmoke.Stop();
        bulletScript.ParticleSmoke.Clear();
        bulletScript.ParticleTrail.Stop();
        bulletScript.ParticleTrail.Clear();

        // Glow
        GameObject glow = bullet.transform.Find("Glow").gameObject;
        glow.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        glow.SetColor(0, 255, 255, 128);
        glow.SetScale(0.5f, 0.5f, 1.0f);
        // The bullet starts at 0.6 scale, and a unit hit later raises it to 1.5 when it becomes a
        // bolt.
        bullet.SetScale(0.6f, 0.6f, 0.6f);
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
        particle.startSize = 2.5f;
        particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;

        // This uses a 3 by 2 texture sheet. Sparks get a constant red colour fading to
        // transparent, which OnUnitHit then replaces.
        ParticleSystem.TextureSheetAnimationModule tsa = particle.textureSheetAnimation;
        tsa.numTilesX = 3;
        tsa.numTilesY = 2;

        ParticleSystem sparks = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();

        ParticleSystem.ColorOverLifetimeModule col = sparks.colorOverLifetime;
        Gradient grad = new Gradient();
        grad.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.red, 1.0f) },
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

        ParticleSystemRenderer pr = particle.GetComponent<ParticleSystemRenderer>();
        pr.sortingLayerName = "Animations";

        response.AddComponent<ParticleAutoDestroy>();

        // Recolor the bullet spark
        ParticleSystem.ColorOverLifetimeModule col = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>().colorOverLifetime;
        Gradient grad = new Gradient();
        grad.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.cyan, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
        );
        col.color = new ParticleSystem.MinMaxGradient(grad);

        // From here on, the bullet is drawn with the bolt animation at 1.5 scale.
        bullet.Anim.runtimeAnimatorController = _bolt;
        bullet.gameObject.SetScale(1.5f, 1.5f, 1.5f);

        // Do knock back
        DoKnockback(bullet.gameObject, unit, 4.0f, 4.0f, 0.1f);

        // Check if we bounce
        chainBounce(bullet, unit);
    }

    private void chainBounce(Bullet bullet, GameObject unit)
    {
        // Candidates are every collider on the shooter's target mask within _aoe of the bullet,
        // which can include the unit just hit.
        Collider2D[] units = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), _aoe, TargetFunctions.getTargetMask(gameObject));
        GameObject bounceTarget = null;
        int count = 0;

        // The loop makes up to five random picks with replacement. A pick is accepted only if it
        // is not the excluded unit and the bullet has not targeted it. With no colliders found the
        // loop never runs, count stays 0 and the bullet is not redirected.
        while(count < 5 && units.Length > 0)
        {
            count++;

            Collider2D wanted = units[Random.Range(0, units.Length)];
            if(wanted.gameObject != unit && !bullet.DidTarget(wanted.gameObject))
            {
                bounceTarget = wanted.gameObject;
                break;
            }
        }

        // count reaches 5 when all five picks are rejected and also when the fifth is accepted. In
        // either case, with the upgrade owned, the target becomes the shooter and the bullet is
        // tracked in _returning.
        if(SaveManager.Instance.GetUpgradeForUnit(10, 2) > 0 && count >= 5)
        {
            _returning[bullet] = true;
            bounceTarget = gameObject;
            LeanTween.delayedCall(gameObject, 1.0f, delegate ()
            {
                bullet.RefreshTargets(bounceTarget.gameObject);
            });
        }

        // The redirect waits 0.1 s, and the delegate reads bounceTarget when it runs, so it sees
        // the shooter if the return branch set it.
        LeanTween.delayedCall(gameObject, 0.1f, delegate ()
        {
            if(bounceTarget != null)
            {
                Vector3 from = bullet.gameObject.transform.position + (Vector3)bullet.gameObject.getSpriteOffset();
                Vector3 to = bounceTarget.transform.position + (Vector3)bounceTarget.getSpriteOffset();

                // Speed is kept and only the direction changes. From (0,0) to (3,4) the angle is
                // about 53.13 degrees, so a speed of 10 becomes a velocity of (6, 8).
                float angle = Mathf.Atan2(to.y - from.y, to.x - from.x);
                CollisionControl2D control = bullet.gameObject.GetComponent<CollisionControl2D>();
                float magnitude = control.GetVelocity().magnitude;
                control.setVelocityX(Mathf.Cos(angle) * magnitude);
                control.setVelocityY(Mathf.Sin(angle) * magnitude);

                Quaternion quat = bullet.transform.localRotation;
                // The sprite is turned to face the new direction by setting the z euler angle,
                // converted back to degrees.
                quat.eulerAngles = new Vector3(0.0f, 0.0f, angle * Mathf.Rad2Deg);
                bullet.transform.localRotation = quat;
                bullet.Target = bounceTarget.gameObject;

                // One second after the redirect, RefreshTargets is called with the new target
                // through another delayed call on this object.
                LeanTween.delayedCall(this.gameObject, 1.0f, delegate ()
                {
                    bullet.RefreshTargets(bounceTarget.gameObject);
                });
            }
        });
    }
}
