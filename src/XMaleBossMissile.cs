/*
 * Fires the boss's homing rocket weapon: bursts of 3 shots, 0.75 apart, followed by a 4 s
 * cooldown. The inherited firing cycle runs only after Activate(true), because FixedUpdate skips
 * the base call otherwise. Around each shot, OnBeforeShoot and modifyBullet tell the shared
 * EnemyAIBase to stop and fire, and OnAfterShoot lets it resume. A rocket that hits a unit, is
 * destroyed or times out ends in energyBlast. energyBlast damages and knocks back every Entity
 * within 1.25 units and leaves an explosion particle.
 */
using UnityEngine;
using System;

public class XMaleBossMissile : ShootBase
{
	private UnityEngine.Object _particleHit;
	private UnityEngine.Object _particleBlast; 
	private UnityEngine.Object _particleShoot;
	private float _aoe;
	private float _expScale;
	private bool _isActive = false;

	/// <summary>
	/// Resets cooldown, burst and rate counters so each activation starts a fresh cycle; turning on
	/// also releases the AI from any stop.
	/// </summary>
	public void Activate(bool b)
	{
		this._isActive = b;
		this._currentCooldown = Cooldown;
		this._currentBurst = 0;
		this._currentRate = FireRate;
		if (b)
		{
			gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
		}
	}

	/// <summary>
	/// Loads sprite, audio, animator and particles; before the game starts it spawns and destroys
	/// each hit and blast particle almost at once.
	/// </summary>
	protected override void preloadVirtual()
	{
    sr = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "boss_rocket");
    _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
    _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");
    _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_rocket/boss_rocket");
    _impactMaterial = AssetManager.Instance.LoadMaterial("Particles/GalakZ/EnemyBulletExp");
		
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
    _particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
    _particleBlast = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
    if (!GameManager.Instance.GameStarted)
    {
      UnityEngine.Object.Destroy(Instantiate(_particleHit) as GameObject, 0.016f);
      UnityEngine.Object.Destroy(Instantiate(_particleBlast) as GameObject, 0.016f);
    }
	}

	/// <summary>
	/// Weapon stats are set before base.Awake runs; _shotDelay is assigned after it.
	/// </summary>
	private new void Awake()
	{
		FireRate = .75f;
		Burst = 3;
		Cooldown = 4;
		BulletLife = 2f;
		BulletSpeed = 6;
		BulletHoming = 0.5f;
		BulletHP = 10;
		BulletIntercept = true;
		TargetRange = 10f;
		TargetArc = 120f;
		Damage = 5;
		ShotOrigin.Add(new Vector3(1, 0, 0));

		_aoe = 1.25f;
		_expScale = 2f;
		base.Awake();
		_shotDelay = .5f;
	}

	private new void Start()
	{
		base.Start();
		// Swaps the handler subscribed as base.EntityOnHealthDamage for this class's empty
		// override, so damage to the boss does nothing in this component.
		gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
		gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
	}

	private new void Update()
	{
	}

	private new void FixedUpdate()
	{
		if (_isActive)
		{
			base.FixedUpdate();
		}
	}

	public override void OnBeforeShoot(Vector3 origin)
	{
		float fromX = gameObject.transform.position.x + _spriteOffset.x;
        float fromY = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 targetSpriteOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float targetX = _currentTarget.transform.position.x + targetSpriteOffset.x;
        float targetY = _currentTarget.transform.position.y + targetSpriteOffset.y;
        
        float angle = Mathf.Atan2(targetY - fromY, targetX - fromX);
        
        // The target angle is used only for its side: the (1, 0) origin lands at +1 from the
        // sprite offset when the target is right and at -1 when it is left.
        fromX = _spriteOffset.x + (origin.x * Mathf.Sign(Mathf.Cos(angle)));
        fromY = _spriteOffset.y + (origin.y);

		GameObject newShootParticle = Instantiate(_particleShoot) as GameObject;
        newShootParticle.transform.SetParent(gameObject.transform);
        newShootParticle.transform.localPosition = new Vector3(fromX, fromY);
        newShootParticle.name = "EnemyShootParticle";
        ParticleSystem pc = newShootParticle.GetComponent<ParticleSystem>();
        pc.Play();
        pc.GetComponent<Renderer>().sortingLayerName = "Animations";
        newShootParticle.AddComponent<ParticleAutoDestroy>();

		gameObject.GetComponent<EnemyAIBase>().StopAndFire();
        // The hold animation plays only on the first shot of a burst.
        if (_currentBurst == 0)
        {
			PlayShootAnimator("LaunchHold");
        }
	}

	protected override void modifyBullet(GameObject bullet)
	{
		AudioManager.Instance.PlayOneShot(_fireAudio, .5f);
        // The rocket sprite is turned by -90 degrees and its hitbox is stretched to 3 by 0.75,
        // offset one unit forward.
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI/2);
        Bullet script = bullet.GetComponent<Bullet>();
        script.SpriteAngle = -90f;
        script.SprRenderer.sprite = sr;
        script.Anim.enabled = true;
        script.Anim.runtimeAnimatorController = _bulletAnimator;
        ParticleSystem ps = script.ParticleSmoke;
        ParticleSystem.EmissionModule em = ps.emission;
        em.rate = new ParticleSystem.MinMaxCurve(12f);
        ps.startLifetime= 1.25f;
        ps.startSize = 1.55f;
        GOMacros.SetScale(bullet, 0.6f, 0.8f, 0.8f);
		bullet.GetComponent<BoxCollider2D>().offset = new Vector2(1, 0);
		bullet.GetComponent<BoxCollider2D>().size = new Vector2(3, 0.75f);
        bullet.GetComponent<Bullet>().SourceShoot(this);

		gameObject.GetComponent<EnemyAIBase>().StopAndFire();
		PlayShootAnimator("LaunchAttack");
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		// A unit hit zeroes the rocket's HP before the blast.
		bullet.HP = 0;
		energyBlast(bullet);
	}

	public override void OnBulletHit(Bullet bullet, GameObject target)
	{
	}

	public override void OnBulletDestroyed(Bullet bullet)
	{
		energyBlast(bullet);
	}

	public override void OnBulletTimeout(Bullet bullet)
	{
		energyBlast(bullet);
	}

	private void energyBlast(Bullet bullet)
	{
		int targetMask = TargetFunctions.getTargetMask(gameObject);
		// Uses the rocket's own Damage and position. Each collider with an Entity takes damage,
		// gets a 3 s hit particle attached at its sprite offset, and is knocked back from the
		// rocket.
		var objects = Physics2D.OverlapCircleAll(new Vector2(bullet.transform.position.x, bullet.transform.position.y), _aoe, targetMask);
		foreach (Collider2D obj in objects)
		{
			if (obj.GetComponent<Entity>() != null)
			{
				obj.GetComponent<Entity>().TakeDamage(bullet.Damage, bullet, gameObject);
				GameObject newHitParticle = Instantiate(_particleHit, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
        		newHitParticle.transform.SetParent(obj.transform);
        		newHitParticle.transform.localPosition = TargetFunctions.getSpriteOffset(obj.gameObject);
        		newHitParticle.name = "BulletDestroyParticle";
        		Destroy(newHitParticle, 3f);
				DoKnockback(bullet.gameObject, obj.gameObject, 4, 4, 0.3f);
			}
		}
		// The explosion is drawn at twice normal scale (_expScale) and removed after 3 s.
		GameObject newBlast = Instantiate(_particleBlast, bullet.transform.position, bullet.transform.rotation) as GameObject;
		newBlast.name = "EnergyBlastParticle";
    	GOMacros.SetScale(newBlast, _expScale, _expScale, _expScale);
    	Destroy(newBlast, 3f);
	}

	public override void OnAfterShoot()
	{
        gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
		PlayShootAnimator("LaunchIdle");
	}

	public override void EntityOnHealthDamage(Bullet bullet)
	{
		//Do nothing
	}
}
