/*
 * Fires a three-shot spread of green rifle bullets through ShootBase, gated by an on/off flag that
 * the phase controller toggles. Awake sets the firing parameters before base.Awake runs, and
 * FixedUpdate passes control to the base only while the flag is on. The override hooks choose the
 * left or right gun animation and restyle each spawned bullet.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using GameResources;

public class GunshipBossGuns : ShootBase
{
	private bool _isActive = true;
	private Sprite _spriteBullet;
	private Object _particleShoot;

    private int multi;

	public void Activate (bool b)
	{
		// Besides setting the flag, this resets the cooldown and rate counters to their configured
		// values and the burst count to zero. Re-enabling therefore starts a fresh cycle rather
		// than resuming a half-finished burst.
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
		FireRate = 1.25f; // how fast to fire once rate has started
		Burst = 2; // how many shots per single attack
		Cooldown = 3f; // time between
		BulletLife = 3f;
		BulletSpeed = 7f;
		BulletHoming = 0f;
		BulletRecoil = 3f;
		BulletIntercept = false;		
		TargetRange = 80f;
		TargetArc = 360f;
		Damage = 10;

		// Multishots, Multidelays and ShotOrigin are filled in step, one entry per shot, so each
		// of the three holds three entries.
		Multishots.Add(-15);
		Multidelays.Add(0.016f);
		Multishots.Add(0);
		Multidelays.Add(0.2f);
		Multishots.Add(15);
		Multidelays.Add(0.2f);

		ShotOrigin.Add(new Vector3(3.2f, -2.4f, 0) );
		ShotOrigin.Add(new Vector3(3.2f, -2.4f, 0) );
		ShotOrigin.Add(new Vector3(3.2f, -2.4f, 0) );

		base.Awake();

		// These are set after base.Awake, so they override anything base.Awake assigns.
		_shotDelay = 0.2f;
		_shotClampAngle = 5f;
		_shotClampArc = 135f;
	}

	// Use this for initialization
	void Start () 
	{
		base.Start();

		// Swaps the base damage handler for this class's empty override, so taking damage leaves
		// this shooter unchanged.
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

	}

	public override void OnBeforeMulti(Vector3 origin)
	{
		float fromX = gameObject.transform.position.x + _spriteOffset.x;
		float fromY = gameObject.transform.position.y + _spriteOffset.y;
		Vector2 targetOffset = TargetFunctions.getSpriteOffset(_currentTarget);
		float targetX = _currentTarget.transform.position.x + targetOffset.x;
		float targetY = _currentTarget.transform.position.y + targetOffset.y;

		// Only the sign of this angle's cosine is used, to tell which side the target is on.
		// Mathf.Sign returns 1 for zero, so a target straight above or below counts as right and
		// plays "GunR".
		float angle = Mathf.Atan2(targetY - fromY, targetX - fromX);

		fromX = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		fromY = _spriteOffset.y + origin.y;

		if (Mathf.Sign(Mathf.Cos(angle)) > 0) {
			multi++;
			PlayShootAnimator("GunR");
		} else {
			multi++;
			PlayShootAnimator("GunL");
		}
	}

	protected override void modifyBullet(GameObject bullet)
	{
		// RotateAroundLocal takes radians, so this is a quarter turn clockwise, matching
		// SpriteAngle -90.
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);

		Bullet bulletScript = bullet.GetComponent<Bullet>();
		bulletScript.SpriteAngle = -90;
		// The sprite is null, so the bullet's look comes from the animator controller loaded in
		// preloadVirtual.
		bulletScript.SprRenderer.sprite = _spriteBullet;
		bulletScript.Anim.enabled = true;
		bulletScript.Anim.runtimeAnimatorController = _bulletAnimator;
		
		// Stopping and clearing both particle systems leaves these bullets with no smoke or trail.
		bulletScript.ParticleSmoke.Stop();
		bulletScript.ParticleSmoke.Clear();
		bulletScript.ParticleTrail.Stop();
		bulletScript.ParticleTrail.Clear();

		GOMacros.SetScale(bullet.gameObject, 1.5f, 1.5f, 1.5f);

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		bullet.AddComponent<FlashSpriteColor>();
	}

	public override void EntityOnHealthDamage(Bullet bullet)
	{

	}

	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
	}
}
