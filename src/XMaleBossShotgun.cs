/*
 * Implements the boss's delayed-blast weapon. Instead of a bullet, each shot marks the target's
 * last location and, one second later, damages every Entity within 1.5 units. Bursts are 2 shots
 * with a 2 s cooldown, and the inherited cycle runs only while Activate has turned the weapon on.
 * OnBeforeShoot and OnAfterShoot stop and resume the shared EnemyAIBase around each burst, as the
 * missile weapon does. Minimize turns the weapon on with single-shot bursts.
 */
using UnityEngine;
using System;
using System.Collections; 

public class XMaleBossShotgun : ShootBase {
	private Sprite _spriteBullet;
	private UnityEngine.Object _particleShoot;
	private UnityEngine.Object _particleHit;
	private UnityEngine.Object _particleBlast;
	private bool _isActive;

	public void Activate(bool b)
	{
		_isActive = b;
		_currentCooldown = Cooldown;
		_currentBurst = 0;
		_currentRate = FireRate;
		if (b)
		{
			gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
		}
	}

	/// <summary>
	/// The warm-up copies lose their AudioSource before being destroyed, so preloading makes no
	/// sound.
	/// </summary>
	protected override void preloadVirtual()
	{
    _spriteBullet = null;
    _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue2/Sniper_Bullet");
    _fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
    _hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");

		_particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
    _particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
    _particleBlast = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
    if (!GameManager.Instance.GameStarted)
    {
        GameObject newHitParticle0 = Instantiate(_particleShoot) as GameObject;
        Destroy(newHitParticle0.GetComponent<AudioSource>());
        Destroy(newHitParticle0, 0.016f);
        GameObject newHitParticle1 = Instantiate(_particleHit) as GameObject;
        Destroy(newHitParticle1.GetComponent<AudioSource>());
        Destroy(newHitParticle1, 0.016f);
        GameObject newHitParticle2 = Instantiate(_particleBlast) as GameObject;
        Destroy(newHitParticle2.GetComponent<AudioSource>());
        Destroy(newHitParticle2, 0.016f);
    }
	}

	/// <summary>
	/// Multishots, Multidelays and ShotOrigin each gain one entry per block, two in all, which
	/// keeps their indexes aligned.
	/// </summary>
	private new void Awake()
	{
		FireRate = 0.8f;
		Burst = 2;
		Cooldown = 2;
		BulletLife = 4f;
		BulletSpeed = 12f;
		BulletHoming = 0f;
		BulletIntercept = false;
		TargetRange = 8f;
		TargetArc = 180f;
		Damage = 5;
		Multishots.Add(0);
		Multidelays.Add(0.016f);
		ShotOrigin.Add(new Vector3(1, 0, 0));

		Multishots.Add(0);
		Multidelays.Add(0.3f);
		ShotOrigin.Add(new Vector3(1, 0, 0));
		
		base.Awake();
		_shotDelay = 0.33f;
	}

	private new void Start()
	{
		base.Start();
		// Same handler swap as in the missile weapon: health damage is ignored by this component.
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
		float bx = gameObject.transform.position.x + _spriteOffset.x;
        float by = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 targetSpriteOffset = TargetFunctions.getSpriteOffset(_currentTarget);
        float cx = _currentTarget.transform.position.x + targetSpriteOffset.x;
        float cy = _currentTarget.transform.position.y + targetSpriteOffset.y;
        
        float angle = Mathf.Atan2(cy - by, cx - bx);
        
        // The muzzle origin is mirrored to the target's side by the sign of the cosine.
        bx = _spriteOffset.x + (origin.x * Mathf.Sign(Mathf.Cos(angle)));
        by = _spriteOffset.y + (origin.y);

		GameObject newShootParticle = Instantiate(_particleShoot) as GameObject;
        newShootParticle.transform.SetParent(gameObject.transform);
        newShootParticle.transform.localPosition = new Vector3(bx, by);
        newShootParticle.name = "EnemyShootParticle";
        ParticleSystem pc = newShootParticle.GetComponent<ParticleSystem>();
        pc.Play();
        pc.GetComponent<Renderer>().sortingLayerName = "Animations";
        newShootParticle.AddComponent<ParticleAutoDestroy>();

		gameObject.GetComponent<EnemyAIBase>().StopAndFire();
        if (_currentBurst == 0)
        {
			PlayShootAnimator("ShotHold");
        }
	}

	/// <summary>
	/// No bullet is spawned. A double-size marker appears at lastTargetLoc, parented to the boss's
	/// parent so it stays there if the boss moves, and the delayed explosion is scheduled.
	/// </summary>
	protected override void singleShot(float multi, Vector3 origin, Vector3 lastTargetLoc)
	{		
		GameObject newParticle = Instantiate(_particleShoot) as GameObject;
		newParticle.transform.position = lastTargetLoc;
		newParticle.transform.SetParent(gameObject.transform.parent);
		newParticle.name = "EnemyShootParticle";
    	GOMacros.SetScale(newParticle, 2, 2, 2);
    	ParticleSystem pc = newParticle.GetComponent<ParticleSystem>();
    	pc.Play();
    	pc.GetComponent<Renderer>().sortingLayerName = "Animations";
		newParticle.AddComponent<ParticleAutoDestroy>();

		StartCoroutine(explosion(lastTargetLoc));
    	PlayShootAnimator("ShotAttack");
	}

	/// <summary>
	/// The 1 s wait gives a target time to leave the 1.5-unit circle; the damage is this weapon's
	/// Damage, passed with a dummy bullet from CreateDummy.
	/// </summary>
	private IEnumerator explosion(Vector3 targetLoc)
	{
        yield return new WaitForSeconds(1);
        int layer = TargetFunctions.getTargetMask(gameObject);
        var objects = Physics2D.OverlapCircleAll(targetLoc, 1.5f, layer);
        foreach (Collider2D c in objects)
        {
        	if (c.GetComponent<Entity>() != null)
          	{
          		Debug.Log(c);
				c.GetComponent<Entity>().TakeDamage(Damage, CreateDummy(gameObject), gameObject);
          		GameObject newHitParticle = Instantiate(_particleHit, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
            	newHitParticle.transform.SetParent(c.transform);
            	newHitParticle.transform.localPosition = TargetFunctions.getSpriteOffset(c.gameObject);
            	newHitParticle.name = "BulletDestroyParticle";
            	Destroy(newHitParticle, 3f);
				DoKnockback(newHitParticle, c.gameObject, 4, 4, 0.3f);
          	}
        }
        // The blast particle is drawn at 1.75 scale and removed after 3 s.
        GameObject newBlast = Instantiate(_particleBlast, targetLoc, new Quaternion(0, 0, 0, 0)) as GameObject;
        newBlast.name = "EnergyBlastParticle";
    	GOMacros.SetScale(newBlast, 1.75f, 1.75f, 1.75f);
    	Destroy(newBlast, 3f);
	}

	/// <summary>
	/// Empty because singleShot creates no bullet here.
	/// </summary>
	protected override void modifyBullet(GameObject bullet)
	{
	}

	public override void OnAfterShoot()
	{
        gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
		PlayShootAnimator("ShotIdle");
	}

	public override void EntityOnHealthDamage(Bullet bullet)
	{
		//Do nothing
	}

	/// <summary>
	/// Unlike Activate, this leaves the cooldown and burst counters as they are.
	/// </summary>
	public void Minimize()
	{
		_isActive = true;
		Burst = 1;
	}
}
