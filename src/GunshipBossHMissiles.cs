/*
 * Fires homing missiles for the gunship boss on top of ShootBase, four per volley from staggered
 * launch points. It starts inactive until the phase controller enables it. OnBeforeShoot picks the
 * launch animation from the target's side, and OnBeforeMulti spawns a muzzle particle at each
 * mirrored launch point. modifyBullet gives each missile its animation, smoke and hitbox, plus a
 * homing window that a delayed call closes after two seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using GameResources;

public class GunshipBossHMissiles : ShootBase
{
	/// <summary>
	/// Starts false, unlike the guns, so no missile is fired until Activate(true).
	/// </summary>
	private bool _isActive = false;
	private Sprite _spriteBullet;
	private Object _particleShoot;

	protected override void preloadVirtual() 
	{
		_spriteBullet = null;
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienmissile_hit");
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/boss_missile/boss_missile");
	
		if (!GameManager.Instance.GameStarted) {
			GameObject create = Instantiate(_particleShoot) as GameObject;
			Destroy(create.GetComponent<AudioSource>());
			Destroy(create, 0.016f);
		}
	}

	public void Activate (bool b)
	{
		_isActive = b;
		
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
	}

	void Awake()
	{
		FireRate = 1.5f; // how fast to fire once rate has started
		Burst = 2; // how many shots per single attack
		Cooldown = 3f; // time between
		BulletLife = 5f;
		BulletSpeed = 8;
		BulletHoming = 2f;
		BulletRecoil = 10f;
		BulletIntercept = false;		
		TargetRange = 30f;
		TargetArc = 360f;
		Damage = 10;

		// Four entries are kept in step across Multishots, Multidelays and ShotOrigin. The launch
		// points step 0.5 to the left and alternate between heights 1.5 and 1.75.
		Multishots.Add(200);
		Multidelays.Add(0.016f);
		Multishots.Add(200);
		Multidelays.Add(0.1f);
		Multishots.Add(200);
		Multidelays.Add(0.1f);
		Multishots.Add(200);
		Multidelays.Add(0.1f);

		ShotOrigin.Add(new Vector3(-3.5f, 1.5f, 0) );
		ShotOrigin.Add(new Vector3(-4.0f, 1.75f, 0) );
		ShotOrigin.Add(new Vector3(-4.5f, 1.5f, 0) );
		ShotOrigin.Add(new Vector3(-5.0f, 1.75f, 0) );

		base.Awake();

		// Applied after base.Awake, so it overrides whatever the base sets.
		_shotDelay = 0.016f;
	}

	// Use this for initialization
	void Start () 
	{
		base.Start();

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

		// This mapping is the reverse of the guns: a target on the right (cosine > 0) plays
		// "MissileL", and one on the left plays "MissileR". A cosine of exactly zero counts as
		// right, because Mathf.Sign(0) is 1.
		if (Mathf.Sign(Mathf.Cos(angle)) < 0) {
			PlayShootAnimator("MissileR");
		} else {
			PlayShootAnimator("MissileL");
		}
	}

	public override void OnBeforeMulti(Vector3 origin)
	{
		float fromX = gameObject.transform.position.x + _spriteOffset.x;
		float fromY = gameObject.transform.position.y + _spriteOffset.y;
		Vector2 targetOffset = TargetFunctions.getSpriteOffset(_currentTarget);
		float targetX = _currentTarget.transform.position.x + targetOffset.x;
		float targetY = _currentTarget.transform.position.y + targetOffset.y;

		float angle = Mathf.Atan2(targetY - fromY, targetX - fromX);

		// The launch point's x is mirrored by side. For origin (-3.5, 1.5) and a target on the
		// right, fromX = _spriteOffset.x - 3.5; for a target on the left it is _spriteOffset.x +
		// 3.5. The y is never mirrored.
		fromX = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		fromY = _spriteOffset.y + origin.y;

		GameObject create = Instantiate(_particleShoot) as GameObject;
		// The particle is parented to the boss and placed by localPosition, so fromX and fromY act
		// as local offsets and the effect moves with the boss.
		create.transform.SetParent(gameObject.transform);
		create.transform.localPosition = new Vector3(fromX, fromY, 0);
		create.name = "EnemyShootParticle";
		
		ParticleSystem create_system = create.GetComponent<ParticleSystem>();
		create_system.Play();
		create_system.GetComponent<Renderer>().sortingLayerName = "Animations";
		create.AddComponent<ParticleAutoDestroy>();
	}

	protected override void modifyBullet(GameObject bullet)
	{
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
		
		Bullet bulletScript = bullet.GetComponent<Bullet>();
		bulletScript.SpriteAngle = -90;
		bulletScript.SprRenderer.sprite = _spriteBullet;
		bulletScript.Anim.enabled = true;
		bulletScript.Anim.runtimeAnimatorController = _bulletAnimator;
		
		ParticleSystem ps = bulletScript.ParticleSmoke;
		var emission = ps.emission;
		// Unlike the gun bullets, which clear their smoke, missiles keep a smoke trail: emission
		// rate 10, with start lifetime and size of 1.55.
		emission.rate = new ParticleSystem.MinMaxCurve(10);
		ps.startLifetime = 1.55f;
		ps.startSize = 1.55f;

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		// With BulletLife 5 and BulletHoming 2, a missile homes for its first 2 seconds and then
		// flies straight. The null check skips missiles already destroyed by then.
		LeanTween.delayedCall(gameObject, 2f, () => {
			if (bullet != null) {
				bullet.GetComponent<Bullet>().CancelHoming();
			}
		});

		GOMacros.SetScale(bullet, 0.9f, 1f, 1f);
		// The collider size is set after the 0.9 x-scale is applied.
		bullet.GetComponent<BoxCollider2D>().size = new Vector2(2.65f, 0.7f);
	}

	public override void EntityOnHealthDamage(Bullet bullet)
	{

	}

	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
	}
}
