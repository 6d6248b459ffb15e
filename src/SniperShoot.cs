/*
 * Configures a weapon unit with target range 9 and 8 damage. Awake sets the base stats and one
 * straight shot, and upgrades change fire rate, burst, cooldown and add a second angled shot.
 * Start adds per-level damage, health and range bonuses. The other methods supply assets, play the
 * shoot animation before multishots, style bullets red, and on a unit hit spawn a restyled impact
 * particle and apply knockback.
 */
using UnityEngine;

public class SniperShoot : ShootBase {

	/// <summary>
	/// Loads the fire audio, the bullet animator for modifyBullet, the impact material for
	/// ModifyImpact and the hit prefab for OnUnitHit. Before the game starts, one hit copy is made
	/// with its AudioSource destroyed and is itself destroyed after 0.016 s.
	/// </summary>
	protected override void preloadVirtual()
	{

		_fireAudio = AssetManager.Instance.Load("Audio/sniper") as AudioClip;
		_hitAudio = AssetManager.Instance.Load("Audio/sniper_hit") as AudioClip;

		_bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue2/Sniper_Bullet");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_sniper_blue_impact");
		
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		
		if (!GameManager.Instance.GameStarted)
		{
			var particle = GameObject.Instantiate(_particleHit) as GameObject;
			GameObject.Destroy(particle.GetComponent<AudioSource>());
			GameObject.Destroy(particle, 0.016f);
		}
	}
	
	protected void Awake()
	{
		FireRate = 1.2f;
		Burst = 1;
		Cooldown = 1.5f;
		BulletLife = 1f;
		BulletSpeed = 10f;
		BulletHoming = 0;
		BulletIntercept = false;
		BulletHP = 5;
		TargetRange = 9;
		TargetArc = 30;
		Damage = 8;
		
		// Multishots, Multidelays and ShotOrigin are filled in step with one entry per shot; here
		// that is a straight shot at angle 0 with delay 0.016.
		Multishots.Add(0);
		Multidelays.Add(0.016f);
		ShotOrigin.Add(new Vector3(1f, -0.35f));



		// Upgrade (4,0) halves FireRate and raises BulletSpeed to 15, (4,1) adds one to Burst, and
		// (4,3) halves Cooldown.
		if (SaveManager.Instance.GetUpgradeForUnit(4,0) > 0)
		{
			FireRate = 0.6f;
			BulletSpeed = 15f;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(4,1) > 0)
		{
			Burst+=1;
		}
		if (SaveManager.Instance.GetUpgradeForUnit(4,2) > 0)
		{
			// Adds a second shot at 15 with delay 0.15 and the same origin, keeping all three
			// lists the same length.
			Multishots.Add(15);
			Multidelays.Add(0.15f);
			ShotOrigin.Add(new Vector3(1f, -0.35f));
		}
		if (SaveManager.Instance.GetUpgradeForUnit(4,3) > 0)
		{
			Cooldown = 0.75f;
		}

		
		
		base.Awake();
		// Assigned after base.Awake, so this value wins over anything the base sets.
		_shotDelay = 0.016f;
		
	}
	
	/// <summary>
	/// Per-level bonuses are applied after base.Start. For example, level 2 of (4,6) takes
	/// TargetRange from 9 to 11, and level 2 of (4,4) takes Damage from 8 to 12.
	/// </summary>
	protected void Start()
	{
		base.Start();

		Damage += 2 * SaveManager.Instance.GetUpgradeForUnit(4, 4);
		this.gameObject.GetComponent<Entity>().health += 3 * SaveManager.Instance.GetUpgradeForUnit(4, 5);
		TargetRange += 1 * SaveManager.Instance.GetUpgradeForUnit(4, 6);
		this.gameObject.GetComponent<Entity>().ResetEntity();
	}
	
	void Update()
	{
		
	}
	
	protected void FixedUpdate()
	{
		base.FixedUpdate();

	}



	
	public override void OnBeforeMulti(Vector3 origin)
	{
		// Play shoot animation
		this.gameObject.GetComponent<CharControl>().AnimateSpriteShoot();
	}
	
	/// <summary>
	/// Plays the fire audio, turns the bullet a quarter turn and installs the animator. The smoke
	/// emits 42 particles per second at size 0.8, smoke and trail are red, and the glow sits at
	/// local x 0.5 as a half-alpha red.
	/// </summary>
	protected override void modifyBullet(GameObject bullet)
	{
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		bullet.transform.RotateAroundLocal(Vector3.forward, Mathf.PI/-2);
		
		Bullet bulletScript = bullet.GetComponent<Bullet>();
		bulletScript.SpriteAngle = -90;
		bulletScript.Anim.enabled = true;
		bulletScript.Anim.runtimeAnimatorController = _bulletAnimator;
		
		ParticleSystem ps = bulletScript.ParticleSmoke;
		ParticleSystem.EmissionModule em = ps.emission;
		
		em.rate = new ParticleSystem.MinMaxCurve(42f);
		ps.startColor = new Color(1f, 0f, 0f, 1f);
		ps.startSize = 0.8f;
		
		bulletScript.ParticleTrail.startColor = new Color(1f, 0f, 0f, 1f);

		GameObject GlowO = bullet.transform.Find("Glow").gameObject;
		GlowO.transform.localPosition = new Vector3(0.5f,0f,0f);
		GOMacros.SetColor(GlowO, 255, 0, 0, 128);
		GOMacros.SetScale(GlowO, 0.8f, 0.8f, 1f);	
		
	}
	
	
	/// <summary>
	/// Sets size 2.5 with a 3×2 sheet of _impactMaterial but leaves the texture-sheet module's
	/// enabled state and the bursts unchanged. The Sparks fade from opaque red to transparent.
	/// </summary>
	public override void ModifyImpact(ParticleSystem particle)
	{
		particle.startSize = 2.5f;

		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
		ParticleSystem.TextureSheetAnimationModule anim = particle.textureSheetAnimation;
		anim.numTilesX = 3;
		anim.numTilesY = 2;
		
		ParticleSystem sparksS = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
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
	/// Detaches the bullet's particle and hides the bullet, with no shadow effect.
	/// </summary>
	public override void OnBulletTimeout(Bullet bullet)
	{
		bullet.DetachParticle();
		GOMacros.SetVisible(bullet.gameObject, false);
	}
	
	/// <summary>
	/// Styles the particle through ModifyImpact and then sets the same Sparks gradient again; the
	/// knockback (6, 6) is measured from the bullet.
	/// </summary>
	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		
		GameObject particle = GameObject.Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		particle.transform.SetParent(GameObject.Find("GameStage").transform);
		particle.name = "BulletDestroyParticle";
		ParticleSystem particleScript = particle.GetComponent<ParticleSystem>();
		ModifyImpact(particleScript);
		particleScript.Play();
		particleScript.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();

		ParticleSystem sparksS = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>();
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
		
		DoKnockback(bullet.gameObject, unit, 6f, 6f, 0.1f);
		
	}

	private Object _particleHit;
}
