/*
 * Configures an enemy weapon on top of ShootBase that fires cyan energy bullets which arc under
 * gravity. Awake sets the stats before base.Awake. preloadVirtual loads the animator, sounds and
 * muzzle particle, and Start scales the stats by difficulty. The base FixedUpdate runs only while
 * _willUpdate is set, and OnVisionLocked and OnVisionLost switch that flag. OnBeforeShoot spawns
 * the muzzle particle and modifyBullet shapes each bullet.
 */
using UnityEngine;

public class AlarmDroneShoot : ShootBase {
	
	protected override void preloadVirtual() {
        _spriteBullet = null;
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue/Energy_Bullet");

        _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
        _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");

        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

		// Before the game starts, one muzzle particle is spawned with its AudioSource removed, so
		// it makes no sound. It is destroyed after 0.016 s, about one frame at 60 fps.
		if(!GameManager.Instance.GameStarted) {
            GameObject o = (GameObject)GameObject.Instantiate(_particleShoot);
            Destroy(o.GetComponent<AudioSource>());
            Destroy(o, 0.016f);
		}
	}

    // Use this for initialization
    void Awake () {
		//Setting Up the weapon
        FireRate = 0.2f;
		Burst = 2;

        Cooldown = 2f;
		BulletLife = 4f;
		BulletSpeed = 4f;
		BulletHoming = 0;
        BulletIntercept = false;

        BulletRecoil = 20f;

		TargetRange = 10f;
		TargetArc = 360f;

		Damage = 10; //Initial damage until unlocking
		
		//Shot origin is used to tell where the particles are initiated and fired from.  
		ShotOrigin.Add(new Vector3(0, 0, 0f));
        base.Awake();
    }

    Object _particleShoot;

    private Sprite _spriteBullet;

    void Start() {
        base.Start();

        // Base Stats Scaled by Difficulty
        Damage += GameManager.Instance.AlarmLevel * 5;
        // Health and shield rise in steps of three levels. LevelScale() = 7 gives Floor(7 / 3) =
        // 2, so health gains 6 and shield gains 4, and levels below 3 add nothing. Damage gains 5
        // per AlarmLevel, e.g. 10 + 2 * 5 = 20.
        gameObject.GetComponent<Entity>().health += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3.0f) * 3.0f);
        gameObject.GetComponent<Entity>().shield += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3.0f) * 2.0f);
        // Copies the raised health and shield into the entity's maximum and current values.
        gameObject.GetComponent<Entity>().ResetEntity();

        // Removes a handler bound to the base implementation, which has no effect if it was never
        // added. It then subscribes the empty override below, so health damage triggers no
        // reaction from this weapon.
        gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
        gameObject.GetComponent<Entity>().EntityOnHealthDamage += this.EntityOnHealthDamage;

        _willUpdate = false;
    }

    void Update () {

    }

    bool _willUpdate;

    /// <summary>
    /// The base weapon logic runs only while a target is locked.
    /// </summary>
    void FixedUpdate() {
        if (_willUpdate) {
            base.FixedUpdate();
        }
    }
    
    protected override void modifyBullet(GameObject bullet) {
        bullet.transform.RotateAroundLocal (Vector3.forward, -Mathf.PI / 2); //Rotate to face forward
        Bullet b = bullet.GetComponent<Bullet>();
        b.SpriteAngle = -90;
        b.SprRenderer.sprite = _spriteBullet;
        b.Anim.enabled = true;
        b.Anim.runtimeAnimatorController = _bulletAnimator;
        b.ParticleSmoke.startColor = Color.cyan;
        b.ParticleTrail.startColor = Color.cyan;

        CollisionControl2D c = bullet.GetComponent<CollisionControl2D>();
        // jumpHeight and timeToApex are set before calculateGravity, and the jumpVelocity it
        // leaves is then added on Y. The bullet therefore gets an extra upward push and falls
        // under gravity.
        c.setUseGravity(true);
        c.jumpHeight = 3.0f;
        c.timeToApex = 1.5f;
        c.calculateGravity();
        c.AddVelocity(new Vector3(0.0f, c.jumpVelocity ,0.0f));

        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        // The shooter flashes for 0.4 s. The bullet's FlashSpriteColor has no duration, so it
        // keeps cycling for the bullet's whole life.
        gameObject.AddComponent<FlashSpriteColor>().SetDuration(0.4f);
        bullet.AddComponent<FlashSpriteColor>();
    }

    public override void OnBeforeShoot(Vector3 origin) {
        //User Origin is the ugly icky work around to knowing where to start the particles.  
        float originX = gameObject.transform.position.x + _spriteOffset.x;
        float originY = gameObject.transform.position.y + _spriteOffset.y;
        
        Vector2 offset = TargetFunctions.getSpriteOffset(_currentTarget);
        float targetX = _currentTarget.transform.position.x + offset.x;
        float angle = Mathf.Atan2(_currentTarget.transform.position.y + offset.y - originY, targetX - originX);

        // Only the horizontal direction of the angle is used, and origin.x is mirrored toward the
        // target in the shooter's local space. For example, origin.x = 0.5 with the target to the
        // left gives Cos < 0, Sign -1 and x = _spriteOffset.x - 0.5.
        originX = _spriteOffset.x + (origin.x * Mathf.Sign(Mathf.Cos(angle)));
        originY = _spriteOffset.y + origin.y;

        GameObject turret_shoot_particle = Instantiate(_particleShoot) as GameObject;
        // Parented to the shooter, so the local position set next places the particle relative to
        // it and the particle follows it.
        turret_shoot_particle.transform.SetParent(gameObject.transform);
        turret_shoot_particle.transform.localPosition = new Vector3(originX, originY);
        turret_shoot_particle.name = "EnemyShootParticle";
        ParticleSystem p = turret_shoot_particle.GetComponent<ParticleSystem>();
        p.Play();
        p.GetComponent<Renderer>().sortingLayerName = "Animations";

        turret_shoot_particle.AddComponent<ParticleAutoDestroy>();
    }

    void OnVisionLost()
    {
        _willUpdate = false;
    }

    void OnVisionLocked() {
        _willUpdate = true;
    }

    public override void EntityOnHealthDamage(Bullet bullet) {
        // Do Nothing
    }

    public override void OnUnitHit(Bullet bullet, GameObject unit) {
        DoKnockback(bullet.gameObject, unit, 4.0f, 4.0f, 0.3f);
    }
}
