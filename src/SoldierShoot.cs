using UnityEngine;

/// <summary>
/// Rifle of the soldier enemies: short bursts of straight green bullets. The soldier stops to
/// fire and walks on after the burst. Damage, health and shield grow with the soldier level and
/// the level scale at the moment the soldier is created.
/// </summary>
public class SoldierShoot : ShootBase {

	private Object _particleShoot;
	private Sprite _spriteBullet;

	protected override void preloadVirtual() {
		_spriteBullet = null;
		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");
		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

		// The preload copy loses its AudioSource so it plays nothing, and is gone after a frame.
		if (!GameManager.Instance.GameStarted) {
			GameObject o = (GameObject)Instantiate(_particleShoot);
			Destroy(o.GetComponent<AudioSource>());
			Destroy(o, 0.016f);
		}
	}

	/// <summary>
	/// Stats and scaling are set here, while the game's level values still hold what the spawner
	/// set for this soldier; a RiotShield or GunshipBossPhases may change them afterwards.
	/// </summary>
	private new void Awake () {
		FireRate = 0.8f;
		Burst = 3;
		Cooldown = 2f;
		BulletLife = 2f;
		BulletSpeed = 8f;
		BulletHoming = 0;
		BulletRecoil = 5f;
		BulletIntercept = false;
		TargetRange = 8f;
		TargetArc = 120f;
		Damage = 5;
		ShotOrigin.Add(new Vector3(0.6f, 0.2f, 0f));

		// Damage rises by 5 per soldier level; each full 3 of level scale adds 3 health and 2
		// shield, taken in when Entity.Start resets the entity.
		Damage += GameManager.Instance.SoldierLevel * 5;
		Entity entity = gameObject.GetComponent<Entity>();
		entity.health += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3.0f) * 3.0f);
		entity.shield += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3.0f) * 2.0f);

		base.Awake();
		_shotDelay = 0.3f;
	}

	private new void Start () {
		base.Start();
	}

	private new void FixedUpdate () {
		base.FixedUpdate();
	}

	public override void OnBeforeShoot(Vector3 origin) {
		EnemyAIBase ai = gameObject.GetComponent<EnemyAIBase>();
		if (ai != null) ai.StopAndFire();
		PlayShootAnimator("Shoot");

		// The muzzle flash sits at the shot origin, mirrored to the target's side.
		float fromX = gameObject.transform.position.x + _spriteOffset.x;
		float fromY = gameObject.transform.position.y + _spriteOffset.y;
		Vector2 offset = TargetFunctions.getSpriteOffset(_currentTarget);
		float angle = Mathf.Atan2(_currentTarget.transform.position.y + offset.y - fromY, _currentTarget.transform.position.x + offset.x - fromX);

		GameObject flash = Instantiate(_particleShoot) as GameObject;
		flash.transform.SetParent(gameObject.transform);
		flash.transform.localPosition = new Vector3(_spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle)), _spriteOffset.y + origin.y);
		flash.name = "EnemyShootParticle";
		ParticleSystem particle = flash.GetComponent<ParticleSystem>();
		particle.Play();
		particle.GetComponent<Renderer>().sortingLayerName = "Animations";
		flash.AddComponent<ParticleAutoDestroy>();
	}

	protected override void modifyBullet(GameObject bullet) {
		// A quarter turn back, matched by SpriteAngle -90.
		bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);

		Bullet b = bullet.GetComponent<Bullet>();
		b.SpriteAngle = -90f;
		b.SprRenderer.sprite = _spriteBullet;
		b.Anim.enabled = true;
		b.Anim.runtimeAnimatorController = _bulletAnimator;
		b.ParticleSmoke.Stop();
		b.ParticleSmoke.Clear();
		b.ParticleTrail.Stop();
		b.ParticleTrail.Clear();

		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
	}

	/// <summary>
	/// Hands movement back to the AI once the burst and its cooldown are over.
	/// </summary>
	public override void OnAfterShoot() {
		EnemyAIBase ai = gameObject.GetComponent<EnemyAIBase>();
		if (ai != null) ai.ResumeAfterFire();
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit) {
		DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
	}
}
