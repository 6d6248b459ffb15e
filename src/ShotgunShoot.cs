/*
 * Drives one unit's weapon together with a jump-charged ground slam. Awake and Start set the stats
 * and the upgrade-dependent values, and Start also subscribes CCFloorCheck to the unit's
 * floor-contact event. A double jump or wall jump calls charge, which arms _didDoubleJump when
 * upgrade (3,2) is owned; the next floor contact then runs slam, which damages and knocks back
 * entities within radius 3 and turns nearby bullets around through deflectBullet. For normal fire,
 * doShots calls OnBeforeShoot to snap the aim into _clampedAngle, then schedules singleShot after
 * _shotDelay, and modifyBullet launches bullets along _clampedAngle. The bullet callbacks spawn
 * impact particles and a fading shadow copy of the bullet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShotgunShoot : ShootBase {

	/// <summary>
	/// Declared with new, so it hides the base member instead of overriding it and runs only for
	/// calls made through a ShotgunShoot reference. It charges only when not already armed, so
	/// further jumps before landing spawn no extra charge particle.
	/// </summary>
	public new void OnDoubleJump()
	{
		if (!_didDoubleJump) {
			charge();
		}
	}
	/// <summary>
	/// Follows the same rule as OnDoubleJump, so a wall jump arms the slam just as a double jump
	/// does.
	/// </summary>
	public new void OnWallJump()
	{
		if (!_didDoubleJump) {
			charge();
		}
	}
	/// <summary>
	/// Subscribed to the CollisionControl2D floor-check event in Start, so it runs on floor contact
	/// even though it hides the base member. It needs both the armed flag and upgrade (3,2) before
	/// it slams.
	/// </summary>
	public new void CCFloorCheck(GameObject wall)
	{
		if (_didDoubleJump && SaveManager.Instance.GetUpgradeForUnit(3,2) > 0)
		{
			slam();
		}		
	}
	/// <summary>
	/// Does nothing without upgrade (3,2), so _didDoubleJump stays false and CCFloorCheck never
	/// slams. Otherwise it attaches a charge particle to the unit, removes it after 1.8 s, and arms
	/// the slam.
	/// </summary>
	private void charge()
	{
		if (SaveManager.Instance.GetUpgradeForUnit(3,2) > 0)
		{
			GameObject particle = GameObject.Instantiate(AssetManager.Instance.Load("Particles/LucyCharge"), new Vector3(-0.25f, 0.5f, 0f), new Quaternion()) as GameObject;
			// Passing false makes the instantiation point (-0.25, 0.5) a local offset from the
			// unit instead of a world position.
			particle.transform.SetParent(this.gameObject.transform, false);
			particle.name = "LucyCharge";
			ParticleSystem particleScript = particle.GetComponent<ParticleSystem>();
			
			GameObject.Destroy(particle, 1.8f);
			
			_didDoubleJump = true;
		}
	}
	private void slam()
	{
		// The flag is cleared first, so one charge yields one slam.
		_didDoubleJump = false;


		LeanTween.delayedCall(this.gameObject, 0.02f, delegate() {
			this.gameObject.GetComponent<CharControl>().AnimateSpriteShoot();
		});

		// Parented to GameStage rather than to the unit, so the slam particle stays where the slam
		// happened if the unit moves; it is destroyed after 3 s.
		GameObject particle = GameObject.Instantiate(AssetManager.Instance.Load("Particles/LucySlam"), this.gameObject.transform.position, new Quaternion()) as GameObject;
		particle.transform.SetParent(GameObject.Find("GameStage").transform);
		particle.name = "LucySlam";
		GameObject.Destroy(particle, 3);
		
		GameObject camera = GameObject.Find("Main Camera");
		camera.GetComponent<CameraTarget>().ShakeCamera(0.12f, 0.12f, 0.3f);
		// Collects every collider within 3 world units of the unit that matches the unit's target
		// layer mask.
		Collider2D[] objectsInRange = Physics2D.OverlapCircleAll(
			new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y),
			3f, TargetFunctions.getTargetMask(this.gameObject));
		
		foreach (Collider2D obj in objectsInRange)
		{
			// Each collider gets at most one effect, and entity damage takes priority over
			// deflection.
			if (obj.GetComponent<Entity>() != null)
			{
				obj.GetComponent<Entity>().TakeDamage(Damage,
				                                      ShootBase.CreateDummy(this.gameObject),
				                                      gameObject);
				// Spawned at the unit, then reparented to the struck collider and moved to its
				// sprite offset so it plays on the target; ModifyImpact then gives the particle
				// and its Sparks child a start size of zero.
				GameObject hitParticle = GameObject.Instantiate(_particleHit, this.gameObject.transform.position, this.gameObject.transform.rotation) as GameObject;
				hitParticle.transform.SetParent(obj.transform);
				hitParticle.transform.localPosition = TargetFunctions.getSpriteOffset(obj.gameObject);
				hitParticle.name = "BulletDestroyParticle";
				ParticleSystem hitSystem = hitParticle.GetComponent<ParticleSystem>();
				ModifyImpact(hitSystem);
				hitSystem.Play();
				hitSystem.GetComponent<Renderer>().sortingLayerName = "Animations";
				hitParticle.AddComponent<ParticleAutoDestroy>();

				// A lighter knockback (6, 6) than a bullet hit in OnUnitHit (10, 10).
				DoKnockback(this.gameObject, obj.gameObject, 6, 6, 0.1f);
			}
			else if (obj.GetComponent<Bullet>())
			{
				// Unlike OnBulletHit, this path makes no _deflected check before deflecting.
				deflectBullet(obj.gameObject);
			}
		}

	}


	/// <summary>
	/// Caches the assets that the other methods read: sr for modifyBullet, the fire audio,
	/// _impactMaterial for impact, and the deflect and hit prefabs for deflectBullet, slam and
	/// OnUnitHit.
	/// </summary>
	protected override void preloadVirtual()
	{
		sr = this.loadSpritefromAtlas("Atlases/Projectiles", "projectile_tank");

		_fireAudio = AssetManager.Instance.Load("Audio/energygun") as AudioClip;
		_hitAudio = AssetManager.Instance.Load("Audio/energygun_hit") as AudioClip;
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");

		_particleDeflect = AssetManager.Instance.Load("YellowExplosion");
		
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");

		// Before the game has started, one copy of each prefab is instantiated and destroyed after
		// 0.016 s, and the hit copy's AudioSource is destroyed first.
		if (!GameManager.Instance.GameStarted)
		{
			var particle = GameObject.Instantiate(_particleHit) as GameObject;
			GameObject.Destroy(particle.GetComponent<AudioSource>());
			GameObject.Destroy(particle, 0.016f);
			var deflect = GameObject.Instantiate(_particleDeflect) as GameObject;
			GameObject.Destroy(deflect, 0.016f);
		}
		
	}

	/// <summary>
	/// The base stats are assigned before base.Awake runs. Upgrade (3,0) raises BulletHP from 1 to
	/// 2, and upgrade (3,1) turns on both BulletIntercept and BulletDeflect.
	/// </summary>
	protected void Awake()
	{
		FireRate = 0.6f;
		Burst = 3;
		Cooldown = 1f;
		BulletLife = 0.15f;
		BulletSpeed = 15f;
		BulletHoming = 0;
		BulletHP = 1;
		BulletIntercept = false;
		TargetRange = 3;
		TargetArc = 120;
		Damage = 15;
		
		// doShots reads ShotOrigin[0], and with multishots it reads ShotOrigin[i] for each entry,
		// so the origins must keep pace with Multishots.
		ShotOrigin.Add(new Vector3(0.75f, 0));
		
		
		if (SaveManager.Instance.GetUpgradeForUnit(3,0) > 0)
		{
			BulletHP = 2;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(3,1) > 0)
		{
			BulletIntercept = true;
			BulletDeflect = true;
		}

		base.Awake();
		// Assigned after base.Awake, so this 0.16 s value wins over anything the base sets.
		_shotDelay = 0.16f;
		
	}
	
	/// <summary>
	/// Stat bonuses are applied after base.Start and before ResetEntity, and each upgrade level
	/// adds a fixed amount. For example, level 2 of (3,5) adds 6 health on top of the flat 5,
	/// giving 11, and level 3 of (3,4) raises Damage from 15 to 21.
	/// </summary>
	protected void Start()
	{
		base.Start();

		if (SaveManager.Instance.GetUpgradeForUnit(3,3) > 0)
		{
			this.gameObject.GetComponent<Entity>().shield_regen = 3;
		}

		this.gameObject.GetComponent<Entity>().health += 5;
		this.gameObject.GetComponent<Entity>().shield += 5;

		Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(3, 4);
		this.gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(3, 5);
		this.gameObject.GetComponent<Entity>().shield += 3 * SaveManager.Instance.GetUpgradeForUnit(3, 6);

		this.gameObject.GetComponent<Entity>().ResetEntity();

		// Without this subscription a charged slam would never fire on landing.
		this.gameObject.GetComponent<CollisionControl2D>().CCFloorCheck += new CollisionControl2D.CollisionEvent(CCFloorCheck);

	}
	
	void Update()
	{
		// Remove bullets that have already been destroyed (by others) from deflected list
		for (int i = 0; i < _deflected.Count; )
		{
			if (_deflected[i] == null)
			{
				_deflected.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}
	
	protected void FixedUpdate()
	{
		base.FixedUpdate();
	}

	protected override bool doShots()
	{
		// A null target returns false. Otherwise the weapon fires at a bullet, at an object with
		// no Entity, or at an Entity whose health is still above zero.
		if (_currentTarget != null)
		{
			if (_currentTarget.GetComponent<Bullet>() != null ||
			    _currentTarget.GetComponent<Entity>() == null ||
			    _currentTarget.GetComponent<Entity>().GetHealth() > 0)
			{
				// Captured now, so singleShot gets the target's position from scheduling time, not
				// from when the delay ends.
				Vector3 targetLoc = _currentTarget.transform.position;
				
				
				float offsettime = _shotDelay;

				if (Multishots.Count == 0)
				{
					OnBeforeShoot(ShotOrigin[0]);
					LeanTween.delayedCall(this.gameObject, offsettime, delegate()
					{
						singleShot(0f, ShotOrigin[0], targetLoc);
					});
				}
				else
				{
					OnBeforeShoot(ShotOrigin[0]);
					LeanTween.delayedCall(this.gameObject, offsettime, delegate() {
						// Runs one singleShot per Multishots entry, each with the matching
						// ShotOrigin, so ShotOrigin needs at least as many entries as Multishots.
						for (int i = 0; i < Multishots.Count; i++)
						{
							singleShot(Multishots[i], ShotOrigin[i], targetLoc);
						}
					});
				}

				return true;

			}
		}
		return false;
	}

	/// <summary>
	/// Requires a non-null _currentTarget, and doShots calls it only after checking for one. It
	/// measures the angle from the unit's sprite-offset point to the target's sprite-offset point
	/// and stores it in _clampedAngle in degrees.
	/// </summary>
	public override void OnBeforeShoot(Vector3 origin)
	{
		LeanTween.delayedCall(this.gameObject, 0.016f, delegate() {
			this.gameObject.GetComponent<CharControl>().AnimateSpriteShoot();
				
			});
		//find origin 
		float fromX = this.gameObject.transform.position.x + _spriteOffset.x;
		float fromY = this.gameObject.transform.position.y + _spriteOffset.y;
		Vector2 spriteoffset = TargetFunctions.getSpriteOffset(_currentTarget);
		float toX = _currentTarget.transform.position.x + spriteoffset.x;
		float toY = _currentTarget.transform.position.y + spriteoffset.y;
		float dX = toX - fromX;
		float dY = toY - fromY;
		float angle = Mathf.Atan2(dY, dX);
		fromX = _spriteOffset.x + (origin.x * Mathf.Sign(Mathf.Cos(angle)));
		fromY = _spriteOffset.y + origin.y;

		float sign = Mathf.Sign(Mathf.Cos(angle));
		// Degrees are snapped to a multiple of 5, using Floor when facing right and Ceil when
		// facing left. For example, 47° gives floor(9.4) = 9, so 45, which is then clamped to 30;
		// -12° gives floor(-2.4) = -3, so -15.
		_clampedAngle  = (sign > 0) ?  Mathf.Floor((Mathf.Rad2Deg * angle/5f)) : Mathf.Ceil((Mathf.Rad2Deg * angle/5f));
		_clampedAngle*= 5f;
		if (sign > 0)
		{
			_clampedAngle = Mathf.Max(-30f, _clampedAngle);
			_clampedAngle = Mathf.Min(30f, _clampedAngle);
		}
		else
		{
			// When facing left, negative angles are shifted into 0–360 so the range is continuous
			// around 180. For example, -160° stays -160, becomes 200 and passes the clamp, while
			// 100° snaps to 100 and is raised to 150.
			if (_clampedAngle< 0)
			{
				_clampedAngle+= 360f;
			}
			_clampedAngle = Mathf.Max(150f, _clampedAngle);
			_clampedAngle = Mathf.Min(210f, _clampedAngle);
		}
	}
	
	/// <summary>
	/// Restyles the bullet: it resets the sprite, sets the collider to 66% of the sprite bounds and
	/// sets the x/y scale to 1, keeping z.
	/// </summary>
	protected override void modifyBullet(GameObject bullet)
	{
		bullet.transform.RotateAroundLocal(Vector3.forward, Mathf.PI/-2);
		bullet.GetComponent<Bullet>().SpriteAngle = -90;
		bullet.GetComponent<SpriteRenderer>().sprite = sr;
		bullet.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 255);
		Vector2 boxSize = bullet.GetComponent<SpriteRenderer>().sprite.bounds.size;
		bullet.GetComponent<BoxCollider2D>().size = boxSize * 0.66f;
		Vector3 scale = bullet.transform.localScale;
		scale.y = 1;
		scale.x = 1;
		bullet.transform.localScale = scale;
		
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

		GameObject glow = bullet.transform.Find("Glow").gameObject;
		GOMacros.SetColor(glow, 255, 128, 0, 255);
		GOMacros.SetScale(glow, 2f, 3f,1f);


		// This angle only decides which way the unit's sprite faces. It starts from _clampedAngle,
		// is replaced by the direct line to the target when one exists, and gets a random spread
		// of up to BulletRecoil degrees either side.
		float fromX = this.gameObject.transform.position.x + _spriteOffset.x;
		float fromY = this.gameObject.transform.position.y + _spriteOffset.y;
		float angle = Mathf.Deg2Rad * _clampedAngle;
		if (_currentTarget != null)
		{
			Vector2 spriteoffset = TargetFunctions.getSpriteOffset(_currentTarget);
			float toX = _currentTarget.transform.position.x + spriteoffset.x;
			float toY = _currentTarget.transform.position.y + spriteoffset.y;
			float dX = toX - fromX;
			float dY = toY - fromY;
			angle = Mathf.Atan2(dY, dX);
		}
		
		angle += Mathf.Deg2Rad * Random.Range(-BulletRecoil, BulletRecoil);

		float flip = Mathf.Cos(angle);
		if (this.gameObject.GetComponentInChildren<SpriteRenderer>())
		{
			this.gameObject.GetComponentInChildren<SpriteRenderer>().flipX = flip < 0;
		}

		
		CollisionControl2D bulletC2d = bullet.GetComponent<CollisionControl2D>();
		// The velocity uses _clampedAngle, not the recoiled angle above. For example, at 30° and
		// speed s the bullet gets (0.866 s, 0.5 s).
		bulletC2d.setVelocityX(Mathf.Cos((Mathf.PI/180) * _clampedAngle) * TotalBulletSpeed());
		bulletC2d.setVelocityY(Mathf.Sin((Mathf.PI/180) * _clampedAngle) * TotalBulletSpeed());	

		bullet.transform.Find("Smoke").gameObject.SetActive(false);

	}


	/// <summary>
	/// Precondition: target carries a Bullet component, otherwise targetBullet is null and reading
	/// Source throws. It records the bullet in _deflected first so OnBulletHit will not deflect it
	/// again, then hands the bullet to this unit by swapping Source and Target.
	/// </summary>
	private void deflectBullet(GameObject target)
	{
		_deflected.Add(target);
		
		Bullet targetBullet = target.GetComponent<Bullet>();
		
		GameObject temp = targetBullet.Source;
		targetBullet.Source = this.gameObject;
		targetBullet.Target = temp;
		
		// Halved and truncated, so 15 becomes 7 and 1 becomes 0.
		targetBullet.Damage = (int)(targetBullet.Damage*0.5f);
		
		targetBullet.InitSource();
		
		// This only turns the sprite toward the new target; the flight direction comes from the
		// velocity reversal below.
		float angle = GOMacros.getAngleTo(targetBullet.Source, targetBullet.Target);
		Quaternion q = targetBullet.transform.localRotation;
		q.eulerAngles = new Vector3(0, 0, angle);
		targetBullet.transform.localRotation = q;
		targetBullet.HP++;
		
		
		CollisionControl2D targetBulletC2d = targetBullet.GetComponent<CollisionControl2D>();
		
		// Reverse target bullet's velocity
		Vector3 bulletVel = targetBulletC2d.GetVelocity();
		// Reversed and sped up by a quarter, so a velocity of (8, -4) becomes (-10, 5).
		targetBulletC2d.setVelocityX(bulletVel.x * -1.25f);
		targetBulletC2d.setVelocityY(bulletVel.y * -1.25f);
		
		GameObject particle = GameObject.Instantiate(_particleDeflect, target.transform.position, target.transform.rotation) as GameObject;
		ParticleSystem particleScript = particle.GetComponent<ParticleSystem>();
		particleScript.Play();
		particleScript.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();

		// Play shoot animation
		this.gameObject.GetComponent<CharControl>().AnimateSpriteShoot();
	}
	


	/// <summary>
	/// A given target is deflected at most once while it stays in _deflected, and it must carry a
	/// Bullet, as deflectBullet requires.
	/// </summary>
	public override void OnBulletHit(Bullet bullet,GameObject target)
	{

		if (!_deflected.Contains(target))
		{
			deflectBullet(target);
		}
	}

	/// <summary>
	/// Sets the start size of both the main system and its Sparks child to zero, so particles
	/// styled here, such as slam hits, emit at zero size.
	/// </summary>
	public override void ModifyImpact(ParticleSystem particle)
	{
		particle.startSize = 0;

		ParticleSystem sparksS = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		sparksS.startSize *= 0;
	}

	/// <summary>
	/// Restyles a hit particle for OnUnitHit and returns early on null. SetBursts replaces any
	/// bursts with one particle at time 0, so the effect is a single 4.5-size frame from a 3×3
	/// sheet; the Sparks grow by half and fade from opaque red to transparent.
	/// </summary>
	public void impact(ParticleSystem particle)
	{
		if (particle == null)
		{
			return;
		}

		particle.startSize = 4.5f;

		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
		ParticleSystem.TextureSheetAnimationModule anim = particle.textureSheetAnimation;
		anim.enabled = true;
		anim.numTilesX = 3;
		anim.numTilesY = 3;
		ParticleSystem.EmissionModule emission = particle.emission;
		
		ParticleSystem.Burst[] timeArray = { new ParticleSystem.Burst(0f, 1)};	
		
		emission.SetBursts(timeArray);
		
		ParticleSystem sparksS = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
		sparksS.startSize = sparksS.startSize * 1.5f;
		
		ParticleSystem.ColorOverLifetimeModule sparksSRenderColorModule = sparksS.colorOverLifetime;
		var grad = new Gradient();
		
		grad.SetKeys(
			new GradientColorKey[] { 
				new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.red, 1.0f) 
			}, 
			new GradientAlphaKey[] { 
				new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) 
			} 
			);
		
		sparksSRenderColorModule.color = grad;
		
	}

	/// <summary>
	/// The bullet leaves a shadow, loses its attached particle and is hidden rather than destroyed
	/// here.
	/// </summary>
	public override void OnBulletTimeout(Bullet bullet)
	{
		shadowBullet(bullet);
		bullet.DetachParticle();
		GOMacros.SetVisible(bullet.gameObject, false);
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{

		GameObject particle = GameObject.Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		particle.transform.SetParent(GameObject.Find("GameStage").transform);
		particle.name = "BulletDestroyParticle";
		ParticleSystem particleScript = particle.GetComponent<ParticleSystem>();
		impact(particleScript);
		particleScript.Play();
		particleScript.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();
		
		// Knockback is measured from the bullet's position, not the unit's.
		DoKnockback(bullet.gameObject, unit, 10, 10, 0.1f);

		// A shadow is left only once the bullet's HP is at or below zero; with upgrade (3,0),
		// BulletHP starts at 2.
		if (bullet.HP <= 0)
		{
			shadowBullet(bullet);
		}

	}

	public override void OnDestHit(Bullet bullet, GameObject cover)
	{
		
	}
	public override void OnBulletDestroyed(Bullet bullet)
	{
		shadowBullet(bullet);
	}

	/// <summary>
	/// Leaves a blast particle, scaled to the bullet and removed after 3 s, plus a standalone copy
	/// of the bullet's sprite under GameStage that outlives the bullet. The copy keeps the bullet's
	/// sprite, color, flips, rotation, scale and sorting but uses a glow material; it grows by 0.15
	/// over 0.5 s, fades through fadeColor and is destroyed after 1.1 s.
	/// </summary>
	private void shadowBullet(Bullet bullet)
	{
		GameObject particle = GameObject.Instantiate(AssetManager.Instance.Load("Particles/LucyBlast"), bullet.gameObject.transform.position, new Quaternion()) as GameObject;
		particle.transform.SetParent(GameObject.Find("GameStage").transform);
		particle.name = "LucyBlast";
		particle.GetComponent<ParticleSystem>();
		GameObject.Destroy(particle, 3);
		
		GameObject SHADOW = new GameObject();
		SHADOW.transform.SetParent(GameObject.Find("GameStage").transform);
		SHADOW.name = "LucyShadow";
		SHADOW.transform.position = bullet.gameObject.transform.position;
		
		SpriteRenderer SR = SHADOW.AddComponent<SpriteRenderer>();
		var orig_sr = bullet.gameObject.GetComponent<SpriteRenderer>();
		SR.sprite = orig_sr.sprite;
		SR.color = orig_sr.color;
		SR.transform.position = orig_sr.transform.position;
		SR.flipY = orig_sr.flipY;
		SR.flipX = orig_sr.flipX;
		SR.transform.localRotation = orig_sr.transform.localRotation;
		
		SR.transform.localScale = orig_sr.transform.localScale;
		SR.sortingLayerID = orig_sr.sortingLayerID;
		SR.sortingOrder = orig_sr.sortingOrder;
		SR.material = AssetManager.Instance.LoadMaterial("Particles/GalakZ/glow");
		
		GOMacros.SetScale(particle, SR.transform.localScale.x, SR.transform.localScale.y, SR.transform.localScale.z);
		
		LeanTween.scale(SHADOW, (Vector2)(SR.transform.localScale + new Vector3(0.15f, 0.15f, 0)), 0.5f);
		StartCoroutine(fadeColor(SR));
		GameObject.Destroy(SHADOW, 1.1f);			
	}	
	
	private IEnumerator fadeColor(SpriteRenderer sprite)
	{
		int alpha = 255;
		// alpha falls by 7 every 16 ms or so, passing zero after 37 steps, about 0.6 s. The null
		// check stops the loop if the object is destroyed first.
		while (sprite != null && sprite.color.a > 0)
		{
			alpha -= 7;
			GOMacros.SetColor(sprite.gameObject, 255, 255, 255, alpha);
			yield return new WaitForSeconds( 0.016f );
		}
	}


	/// <summary>
	/// Holds bullets already turned around by deflectBullet so OnBulletHit skips them; Update drops
	/// destroyed entries.
	/// </summary>
	private List<GameObject> _deflected = new List<GameObject>();
	
	private Object _particleDeflect;
	private Object _particleHit;
	
	/// <summary>
	/// Aim in degrees, a multiple of 5 within [-30, 30] when facing right or [150, 210] when facing
	/// left; OnBeforeShoot writes it and modifyBullet reads it.
	/// </summary>
	private float _clampedAngle;

	/// <summary>
	/// True between a charge and the next slam.
	/// </summary>
	private bool _didDoubleJump = false;
}
