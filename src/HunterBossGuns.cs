/*
 * Drives the hunter boss's guns as a ShootBase subclass: each burst has three volleys, and each
 * volley fires two bullets from two muzzle points. Aim stays within a tight clamp that Unclamp can
 * lift. Awake sets the parameters around base.Awake, and FixedUpdate defers to the base only while
 * the flag is on. modifyBullet restyles each bullet and plays the "Guns" animation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using GameResources;

public class HunterBossGuns : ShootBase
{
	/// <summary>
	/// Starts true, so the guns fire from the first physics step until Activate(false) is called.
	/// </summary>
	private bool _isActive = true;
	private Sprite _spriteBullet;
	private Object _particleShoot;

	/// <summary>
	/// Resets the cooldown and rate counters to their configured values and the burst count to
	/// zero, so re-enabling starts a new cycle.
	/// </summary>
	public void Activate (bool b)
	{
		_isActive = b;
		
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
	}

	protected override void preloadVirtual() 
	{
		_spriteBullet = null;
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

		if (!GameManager.Instance.GameStarted) {
			GameObject create = Instantiate(_particleShoot) as GameObject;
			Destroy(create.GetComponent<AudioSource>());
			Destroy(create, 0.016f);
		}
	}

	void Awake()
	{
		FireRate = 0.3f; // how fast to fire once rate has started
		Burst = 3; // how many shots per single attack
		Cooldown = 3f; // time between
		BulletLife = 3f;
		BulletSpeed = 7f;
		BulletHoming = 0f;
		BulletRecoil = 3f;
		BulletIntercept = false;		
		TargetRange = 60f;
		TargetArc = 180f;
		Damage = 4;

		// Two entries are kept in step across Multishots, Multidelays and ShotOrigin. Both offsets
		// are 0, and the two muzzles sit 1.2 apart in x.
		Multishots.Add(0);
		Multidelays.Add(0.016f);
		Multishots.Add(0);
		Multidelays.Add(0.2f);

		ShotOrigin.Add(new Vector3(1.5f, -1.5f, 0) );
		ShotOrigin.Add(new Vector3(2.7f, -1.5f, 0) );

		base.Awake();

		// These are set after base.Awake, so they override whatever the base assigns. Unclamp
		// later sets both clamp values to 0.
		_shotDelay = 0.33f;
		_shotClampAngle = 5f;
		_shotClampArc = 5f;
	}

	// Use this for initialization
	void Start () 
	{
		base.Start();

		// Swaps the base damage handler for the empty override, so damage leaves this shooter
		// unchanged.
		gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
		gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void FixedUpdate()
	{
		if (_isActive) {
			base.FixedUpdate();
		}
	}

	public override void OnBeforeShoot(Vector3 origin)
	{
		float fromX = gameObject.transform.position.x + _spriteOffset.x;
		float fromY = gameObject.transform.position.y + _spriteOffset.y;
		Vector2 targetOffset = TargetFunctions.getSpriteOffset(_currentTarget);
		float targetX = _currentTarget.transform.position.x + targetOffset.x;
		float targetY = _currentTarget.transform.position.y + targetOffset.y;

		float angle = Mathf.Atan2(targetY - fromY, targetX - fromX);

		fromX = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		fromY = _spriteOffset.y + origin.y;
	}

	protected override void modifyBullet(GameObject bullet)
	{
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);

		Bullet bulletScript = bullet.GetComponent<Bullet>();
		bulletScript.SpriteAngle = -90;
		bulletScript.SprRenderer.sprite = _spriteBullet;
		bulletScript.Anim.enabled = true;
		bulletScript.Anim.runtimeAnimatorController = _bulletAnimator;
		
		bulletScript.ParticleSmoke.Stop();
		bulletScript.ParticleSmoke.Clear();
		bulletScript.ParticleTrail.Stop();
		bulletScript.ParticleTrail.Clear();

		GOMacros.SetScale(bullet.gameObject, 1.5f, 1.5f, 1.5f);

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		bullet.AddComponent<FlashSpriteColor>();

		// This runs once per bullet, so every shot in a volley replays the "Guns" animation.
		PlayShootAnimator("Guns");
	}

	public override void EntityOnHealthDamage(Bullet bullet)
	{

	}

	public void Unclamp()
	{
		_shotClampAngle = 0;
		_shotClampArc = 0;
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
	}
}
