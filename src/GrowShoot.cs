/*
 * Sets up a unit whose short-range shots turn into growths where they stop. Each bullet is drawn
 * by a spinning child sprite. When it hits a unit or cover, or is destroyed, createGrowth spawns a
 * stacked cluster of GrowPassive objects and knocks back nearby targets. The growths read
 * GrowthDuration, KnockbackForce and BulletIntercept from this component and call back into
 * explodeParticle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrowShoot : ShootBase
{
    public int GrowthNum = 1;
    public int KnockbackForce = 6;
    /// <summary>
    /// Awake overwrites these defaults; GrowthDuration becomes 1.5 there, not 0.75.
    /// </summary>
    public float GrowthDuration = 0.75f;

    private float _aoe;
    private UnityEngine.Object _obstacleGrowth;

    protected override void preloadVirtual()
    {
        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/energygun_hit");

        sr = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "Brick");
        _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_rocketeer_impact");
        _obstacleGrowth = AssetManager.Instance.Load("Growth");
    }

    // Use this for initialization
    void Awake()
    {
        //SPREAD
        FireRate = 0.75f;
        Burst = 2;
        Cooldown = 1.25f;
        
        BulletLife = 4f;
        BulletSpeed = 7f;
        BulletHoming = 0f;
        BulletHP = 1;
        BulletIntercept = false;
        TargetRange = 5f;
        TargetArc = 120f;
        Damage = 3;
        ShotOrigin.Add(new Vector3(0f, 0f, 0f));

        _aoe = 2f;
        GrowthNum = 1;
        KnockbackForce = 6;
        GrowthDuration = 1.5f;

        //Growth Clusters
        if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GROW, 0) > 0)
        {
            GrowthNum = 3;
        }

        //Deadly Finesse
        if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GROW, 1) > 0)
        {
            BulletIntercept = true;
        }

        //Vector Force
        if (SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GROW, 2) > 0)
        {
            KnockbackForce = 12;
        }

        //Slow Release
        GrowthDuration += 0.75f * SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GROW, 3);

        // Slow Release adds 0.75 s per level, so level 2 gives 1.5 + 1.5 = 3 s. _shotDelay is set
        // after base.Awake so that it overwrites any value assigned there.
        base.Awake();
        _shotDelay = 0.016f;
    }

    // Use this for initialization
    void Start()
    {
        // After base.Start, slot 4 adds 2 damage per level, slot 5 adds 3 health per level and
        // slot 6 widens TargetRange by 1 per level, all before ResetEntity.
        base.Start();
        //Modify Stats
        Damage += 2 * SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GROW, 4);
        gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GROW, 5);
        TargetRange += 1f * SaveManager.Instance.GetUpgradeForUnit((int)AttachColor.GROW, 6);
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

    protected override void modifyBullet(GameObject bullet)
    {
        Bullet bulletScript = bullet.GetComponent<Bullet>();
        bulletScript.ParticleSmoke.Stop();
        bulletScript.ParticleSmoke.Clear();
        bulletScript.ParticleTrail.Stop();
        bulletScript.ParticleTrail.Clear();

        bulletScript.Explosion = _enemyImpact;

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        GOMacros.SetScale(bullet, 1f, 1f, 1f);

        //NEW SPRITE
        bullet.GetComponent<SpriteRenderer>().sprite = sr;
        // The brick sprite sits on the bullet only briefly and is then removed. The visible brick
        // is the Spinner child, so spinning it never turns the bullet.
        Vector3 spriteBound = (Vector2)bullet.GetComponent<SpriteRenderer>().sprite.bounds.size;
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
        bullet.GetComponent<SpriteRenderer>().sprite = null;
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
        bullet.GetComponent<Bullet>().SpriteAngle = -90f;

        gameObject.GetComponent<CharControl>().AnimateSpriteShoot();

        GameObject glow = bullet.transform.Find("Glow").gameObject;
        GOMacros.SetColor(glow, 255, 128, 0, 128);
        GOMacros.SetScale(glow, 1.5f, 1.5f, 1f);


        // As a child, Spinner is destroyed along with the bullet, and that ends the spin
        // coroutine.
        var spinner = new GameObject();
        spinner.name = "Spinner";
        spinner.transform.SetParent(bullet.transform);
        spinner.transform.localPosition = Vector3.zero;
        spinner.AddComponent<SpriteRenderer>().sprite = sr;
        spinner.GetComponent<SpriteRenderer>().sortingLayerName = "Animations";
        spinner.GetComponent<SpriteRenderer>().sortingOrder = 1;

        StartCoroutine(spin(spinner, bullet.GetComponent<CollisionControl2D>().GetVelocity().x));
    }

    /// <summary>
    /// Turns obj 6 degrees per frame, lowering z for a rightward or zero vel and raising it for a
    /// leftward one. The turning pauses while this component is disabled.
    /// </summary>
    IEnumerator spin(GameObject obj, float vel)
    {
        while (obj != null)
        {
            if (enabled)
            {
                Vector3 newAngles = obj.transform.eulerAngles;
                newAngles.z += -6 * Mathf.Sign(vel);
                obj.transform.eulerAngles = newAngles;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit)
    {
        // A unit or cover hit zeroes HP and grows the cluster at that spot.
        bullet.HP = 0;
        createGrowth(bullet);
    }

    public override void OnDestHit(Bullet bullet, GameObject cover)
    {
        bullet.HP = 0;
        createGrowth(bullet);
    }

    public override void OnBulletDestroyed(Bullet bullet)
    {
        createGrowth(bullet);
    }

    /// <summary>
    /// Growths spawn half a unit below the bullet and stack one unit apart. With GrowthNum 3, they
    /// sit at offsets -0.5, 0.5 and 1.5 and appear at 0, 0.16 and 0.32 s. They all share one random
    /// Id, so GrowPassive never removes siblings.
    /// </summary>
    private void createGrowth(Bullet bullet)
    {
        Vector3 origin = bullet.transform.position - new Vector3(0f, 0.5f, 0f);
        float id = Random.Range(0f, 100f);
        for (int i = 0; i < GrowthNum; i++)
        {
            var position = origin + new Vector3(0f, 1f * i, 0f);
            GameObject growth = (GameObject)Instantiate(_obstacleGrowth,
                position,
                default(Quaternion),
                GameObject.Find("GameStage").transform);
            growth.GetComponent<GrowPassive>().Source = this;
            growth.GetComponent<GrowPassive>().Id = id;

            // Physics and the object stay off until the delayed call, which turns both on and
            // pushes the growth up at 6.
            growth.GetComponent<CollisionControl2D>().enabled = false;
            growth.SetActive(false);

            LeanTween.delayedCall(growth, i * 0.16f, () =>        //Need to wait for burst to finish or damagetext hangs!
            {
                growth.SetActive(true);
                growth.GetComponent<CollisionControl2D>().enabled = true;
                growth.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0f, 6f, 0f));
            });
        }

        // Every collider with an Entity within _aoe (2) units on the target mask is knocked back
        // with KnockbackForce on both axes.
        foreach (Collider2D hit in Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), _aoe, TargetFunctions.getTargetMask(gameObject)))
        {

            if (hit.GetComponent<Entity>() != null)
            {
                DoKnockback(bullet.gameObject, hit.gameObject, KnockbackForce, KnockbackForce, 0.1f);
            }
        }

    }

    public void OnDoubleJump()
    {
    }

    public override void ModifyImpact(ParticleSystem particle)
    {
    }

    /// <summary>
    /// Does nothing when source is null or GameStage is missing. GrowPassive calls it at scale 1 on
    /// an enemy hit and at scale 0.25 when a growth is destroyed.
    /// </summary>
    public void explodeParticle(GameObject source, float scale)
    {
        if (source != null && GameObject.Find("GameStage"))
        {
            GameObject go_particle = Instantiate(_enemyImpact as GameObject, source.transform.position, default(Quaternion));
            go_particle.transform.SetParent(GameObject.Find("GameStage").transform);
            go_particle.name = "BulletDestroyParticle";

            // Setup the particle system.
            ParticleSystem _particleDestroy = go_particle.GetComponent<ParticleSystem>();
            if (_particleDestroy != null)
            {
                _particleDestroy.Play();
                _particleDestroy.GetComponent<Renderer>().sortingLayerName = "Animations";
                go_particle.AddComponent<ParticleAutoDestroy>();
                GOMacros.SetScale(go_particle, scale, scale, scale);
            }
        }
    }

}
