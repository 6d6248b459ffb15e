/*
 * A collectible power-up of one of four random kinds, with a matching icon and floating label.
 * FixedUpdate damps its launch speed for half a second, then turns gravity off, starts an endless
 * hover around its resting spot and runs the base pickup logic. A Temporary one flashes and
 * vanishes after seven seconds. doPickup gives a health burst to the collector and its clones, or
 * a buff component to the collector alone.
 */
using System.Collections.Generic;
using UnityEngine;

public class PickupPowerup : PickUpBase {
	public bool Ready = false;
	public bool Temporary = false;
	private float _delay = 0f;
	private float _timeOut = 0f;
	private bool _fade = false;
	private bool _didGet = false;
	private CollisionControl2D _cc;
	protected PickUpPowerType _type;
	public enum PickUpPowerType {
		HEALTH,
		RAPIDFIRE,
		INTERCEPTOR,
		SEEKER
	}
	// Use this for initialization
	void Start () {
		_radius = 1f;
		_cc = gameObject.GetComponent<CollisionControl2D>();
		GameObject text = (GameObject) Instantiate (AssetManager.Instance.Load ("UI/InGame/FloatingText"), gameObject.transform.position + new Vector3(0f, 0f, 0f), new Quaternion());
		// Integer Random.Range excludes the upper bound, so randNum is 0 to 3 and exactly one
		// branch below runs.
		int randNum = Random.Range(0, 4);
		if (randNum == 0) {
			_type = PickUpPowerType.HEALTH;
			gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_regen");
			text.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt("game_regen"), -1f);
		} else if (randNum == 1) {
			_type = PickUpPowerType.RAPIDFIRE;
			gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_rapid");
			text.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt("game_rapid"), -1f);
		} else if (randNum == 2) {
			_type = PickUpPowerType.INTERCEPTOR;
			gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_interceptor");
			text.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt ("game_interceptor"), -1f);
		} else if (randNum == 3) {
			_type = PickUpPowerType.SEEKER;
			gameObject.transform.Find("Icon").gameObject.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.LoadSprite("Sprites/Powerups/asset_seeker");
			text.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt("game_seeker"), -1f);
		}
		// Tutorial pickups are kept from timing out by clearing Temporary here.
		if (GameManager.Instance.IsTutorial()) {
			Temporary = false;
		}
	}
	void Update() {
		if (Temporary) {
			_timeOut += Time.deltaTime;
			// _fade makes this run once: after more than 7 s the sprite flashes for 1 s and the
			// object is destroyed when that second ends.
			if (_timeOut > 7f && !_fade) {
				_fade = true;
				gameObject.AddComponent<FlashSprite>().SetDuration(1f);
				Destroy (gameObject, 1f);
			}
		}
	}
	private Vector3 _startPos = Vector3.zero;
	void FixedUpdate() {
		// For the first 0.5 s of physics steps the velocity shrinks by 8% per step, e.g. 10
		// becomes 9.2 then about 8.46, and the base FixedUpdate is skipped.
		if (_delay < 0.5f) {
			_delay += Time.fixedDeltaTime;
			_cc.setVelocityX(_cc.GetVelocity().x * 0.92f);
			_cc.setVelocityY(_cc.GetVelocity().y * 0.92f);
			return;
		}
		Ready = true;
		_cc.setUseGravity(false);
		_cc.setVelocityX(_cc.GetVelocity().x * 0.9f);
		_cc.setVelocityY(_cc.GetVelocity().y * 0.9f);
		// Vector3.zero means the resting spot is unset, so this block runs once; the spot is taken
		// again 0.33 s later, after more damping, and hovering starts there unless the object was
		// destroyed meanwhile.
		if (_startPos == Vector3.zero) {
			_startPos = gameObject.transform.position;
			LeanTween.delayedCall(gameObject, 0.33f, delegate {
				if (gameObject != null) {
					_startPos = gameObject.transform.position;
					addHover();
				}
			});
		}

		base.FixedUpdate();
	}
	void addHover()
	{
		// Both start empty so each lambda can capture the other variable; closures read the
		// variables when they run, so up and down chain forever: up rises 0.33 above _startPos
		// over 1.5 s, down returns, each with a new sideways jitter of up to 0.15.
		System.Action up = delegate{};
		System.Action down = delegate{};										
		up = delegate{
			LeanTween.move(gameObject, _startPos + new Vector3(Random.Range(-0.15f, 0.15f), 0.33f), 1.5f).setOnComplete(down);		
		};
		down = delegate { 
			LeanTween.move(gameObject, _startPos + new Vector3(Random.Range(-0.15f, 0.15f), 0f), 1.5f).setOnComplete(up);
		};
		up();
	}
	protected override void doPickup(GameObject go) {
		if (!GameManager.Instance.GameStarted) {
			return;
		}
		// Destroy takes effect at the end of the frame, so the rest of this method still runs.
		Destroy (gameObject);
		_owner = go;
		List<GameObject> list = new List<GameObject>();
		list.Add (_owner);
		AudioManager.Instance.PlayOneShot((AudioClip) AssetManager.Instance.Load("Audio/powerup"), 1f);
		CharControl cc = _owner.GetComponent<CharControl>();
		if (cc != null) {
			foreach (GameObject cloneObj in cc.CloneList) {
				list.Add(cloneObj);
			}
		}
		// Each target, the collector plus every CharControl clone, gets a yellow explosion; only
		// HEALTH tints it red and applies a 100 health buff.
		foreach (GameObject target in list) {
			GameObject explosion = (GameObject) Instantiate (AssetManager.Instance.Load("YellowExplosion"), target.transform.position + (Vector3)TargetFunctions.getSpriteOffset (target), target.transform.rotation);
			ParticleSystem ps = explosion.GetComponent<ParticleSystem>();
			ps.GetComponent<Renderer>().sortingLayerName = "Animations";
			var buff = new BuffBase ();
			switch (_type) {
			case PickUpPowerType.HEALTH:
				ps.startColor = Color.red;
				buff.AddHealth(100f, 0f, null);
				buff.Apply(target, target, 0.5f);
				buff.DisplayIcon = (Sprite)AssetManager.Instance.Load("Sprites/Powerups/asset_regen");
				buff.DisplayText = "100";
				break;
			}
			ps.Play();
			explosion.AddComponent<ParticleAutoDestroy>();
		}
		// The other kinds add their buff component to the collector only, not to clones.
		switch (_type) {
		case PickUpPowerType.RAPIDFIRE:
			_owner.AddComponent<RapidFireBuff>();
			break;
		case PickUpPowerType.INTERCEPTOR:
			_owner.AddComponent<InterceptorBuff>();
			break;
		case PickUpPowerType.SEEKER:
			_owner.AddComponent<SeekerBuff>();
			break;
		}
		AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_MODS, 1);
		FeedbackService.Manager.NotifSuccess ();
	}
}
