using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A projectile on the "Bullet" prefab. Its CollisionControl2D moves it and reports walls and
/// cover; every fixed step its own box also looks for foe units, foe bullets (when Intercept is
/// set) and doodads. Each hit calls back the ShootBase given to SourceShoot.
/// </summary>
[RequireComponent(typeof(CollisionControl2D))]
public class Bullet : MonoBehaviour {

	public GameObject Source;
	public GameObject Target;
	public int Damage;
	/// <summary>
	/// Hits the bullet can take: every unit or bullet it meets costs 1, and it ends at 0.
	/// </summary>
	public int HP = 1;
	public float TimeOut = 2f;
	/// <summary>
	/// Turn rate toward Target, 90 degrees per second per point; 0 flies straight.
	/// </summary>
	public float Homing;
	/// <summary>
	/// Lets the bullet meet the bullets of the other side.
	/// </summary>
	public bool Intercept;
	public Object Explosion;
	public AudioClip SfxExplode;
	/// <summary>
	/// Added to the flight angle when the bullet turns: with -90 the sprite's x axis points along
	/// the flight, with 0 its y axis does.
	/// </summary>
	public float SpriteAngle;

	public Animator Anim;
	public SpriteRenderer SprRenderer;
	public ParticleSystem ParticleSmoke;
	public ParticleSystem ParticleTrail;

	private ShootBase _shoot;
	private CollisionControl2D _cc;
	private BoxCollider2D _box;
	private string _sourceTag = "";
	private int _targetMask;
	private List<GameObject> _hits = new List<GameObject>();
	private bool _detached;
	private bool _done;

	void Awake () {
		_cc = GetComponent<CollisionControl2D>();
		_box = GetComponent<BoxCollider2D>();
		if (Anim == null) Anim = GetComponent<Animator>();
		if (SprRenderer == null) SprRenderer = GetComponent<SpriteRenderer>();
		if (ParticleSmoke == null) ParticleSmoke = childParticle("Smoke");
		if (ParticleTrail == null) ParticleTrail = childParticle("Trail");

		_cc.CCBounceCheck += onBounce;
		_cc.CCFloorCheck += onWall;
		_cc.CCCeilingCheck += onWall;
		_cc.CCLeftWallCheck += onWall;
		_cc.CCRightWallCheck += onWall;
	}

	void Start () {
		InitSource();
	}

	/// <summary>
	/// Takes the side and the unit layer to hit from Source; call it again after Source changes.
	/// </summary>
	public void InitSource () {
		_sourceTag = Source != null ? Source.tag : "";
		_targetMask = Source != null ? TargetFunctions.getTargetMask(Source) : 0;
	}

	public void SourceShoot (ShootBase shoot) {
		_shoot = shoot;
	}

	public bool DidTarget (GameObject go) {
		return _hits.Contains(go);
	}

	/// <summary>
	/// Forgets every unit and cover hit so far, so each can be hit again.
	/// </summary>
	public void RefreshTargets () {
		_hits.Clear();
	}

	public void RefreshTargets (GameObject target) {
		_hits.Clear();
		Target = target;
	}

	public void CancelHoming () {
		Homing = 0;
	}

	/// <summary>
	/// Unparents the smoke and trail so they fade out on their own instead of dying with the
	/// bullet. Only the first call does anything.
	/// </summary>
	public void DetachParticle () {
		if (_detached) return;
		_detached = true;
		detach(ParticleSmoke);
		detach(ParticleTrail);
	}

	void Update () {
		if (_done) return;
		TimeOut -= Time.deltaTime;
		if (TimeOut <= 0) {
			_done = true;
			if (_shoot != null) _shoot.OnBulletTimeout(this);
			DetachParticle();
			Destroy(gameObject);
		}
	}

	void FixedUpdate () {
		if (_done || !isLive()) return;
		if (Homing > 0) steer();

		Bounds b = _box.bounds;
		int mask = _targetMask | (1 << LayerMask.NameToLayer("Doodads"));
		if (Intercept) mask |= 1 << LayerMask.NameToLayer("Bullets");
		foreach (Collider2D c in Physics2D.OverlapAreaAll(b.min, b.max, mask)) {
			if (_done) return;
			GameObject go = c.gameObject;
			if (go == gameObject || _hits.Contains(go)) continue;
			Bullet other = go.GetComponent<Bullet>();
			if (other != null) {
				hitBullet(other);
			}
			else if (go.GetComponent<DoodadLife>() != null) {
				hitDoodad(go);
			}
			else {
				hitUnit(go);
			}
		}
	}

	/// <summary>
	/// A dummy from ShootBase.CreateDummy has a zero-size box and touches nothing.
	/// </summary>
	private bool isLive () {
		return _box != null && _box.size.x > 0 && _box.size.y > 0;
	}

	private bool isFoe (string tag) {
		return (_sourceTag == "Player" && tag == "Enemy") || (_sourceTag == "Enemy" && tag == "Player");
	}

	private void steer () {
		if (Target == null) return;
		Vector3 v = _cc.GetVelocity();
		float speed = new Vector2(v.x, v.y).magnitude;
		if (speed == 0) return;
		Vector3 to = Target.transform.position + (Vector3)Target.getSpriteOffset() - transform.position;
		float cur = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
		float delta = (Mathf.Atan2(to.y, to.x) * Mathf.Rad2Deg - cur) % 360f;
		if (delta > 180f) delta -= 360f;
		if (delta < -180f) delta += 360f;
		float step = Homing * 90f * Time.fixedDeltaTime;
		float angle = (cur + Mathf.Clamp(delta, -step, step)) * Mathf.Deg2Rad;
		_cc.setVelocityX(Mathf.Cos(angle) * speed);
		_cc.setVelocityY(Mathf.Sin(angle) * speed);
		face();
	}

	/// <summary>
	/// Turns the sprite along the current velocity, the way ShootBase first rotates it.
	/// </summary>
	private void face () {
		Vector3 v = _cc.GetVelocity();
		transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg + 90f + SpriteAngle);
	}

	/// <summary>
	/// HP drops before the damage, so a DeflectBullets handler can hand it back and keep the bullet
	/// alive.
	/// </summary>
	private void hitUnit (GameObject unit) {
		Entity e = unit.GetComponent<Entity>();
		if (e == null || !e.enabled || e.IsDead() || !isFoe(unit.tag)) return;
		_hits.Add(unit);
		HP--;
		e.TakeDamage(Damage, this, Source != null ? Source : gameObject);
		if (_shoot != null) _shoot.OnUnitHit(this, unit);
		if (HP <= 0) finish(false, true);
	}

	/// <summary>
	/// Both bullets lose 1 HP and both weapons hear of it; a bullet left at 0 HP is destroyed.
	/// </summary>
	private void hitBullet (Bullet other) {
		if (other._done || !other.isLive() || !isFoe(other._sourceTag)) return;
		_hits.Add(other.gameObject);
		other._hits.Add(gameObject);
		HP--;
		other.HP--;
		if (_shoot != null) _shoot.OnBulletHit(this, other.gameObject);
		if (other._shoot != null) other._shoot.OnBulletHit(other, gameObject);
		if (other.HP <= 0) other.finish(true, true);
		if (HP <= 0) finish(true, true);
	}

	private void hitDoodad (GameObject dood) {
		_hits.Add(dood);
		DoodadLife life = dood.GetComponent<DoodadLife>();
		if (life.Health <= 0) return;
		life.OnHit();
		if (_shoot != null) _shoot.OnDoodHit(this, dood);
	}

	/// <summary>
	/// Cover is hit once; the weapon's OnDestHit decides what the bullet does, and a bullet it
	/// leaves at 0 HP is removed.
	/// </summary>
	private void hitCover (GameObject cover) {
		if (_hits.Contains(cover)) return;
		_hits.Add(cover);
		DestructibleLife life = cover.GetComponent<DestructibleLife>();
		if (life != null) life.OnHit();
		if (_shoot == null) {
			finish(false, true);
			return;
		}
		_shoot.OnDestHit(this, cover);
		if (HP <= 0) finish(false, false);
	}

	/// <summary>
	/// A bullet that does not bounce ends on the first wall it meets.
	/// </summary>
	private void onWall (GameObject wall) {
		if (_done || wall == null || _cc.bounce > 0 || !isLive()) return;
		if (wall.GetComponent<Entity>() != null) {
			hitUnit(wall);
		}
		else if (wall.layer == LayerMask.NameToLayer("Destructibles")) {
			hitCover(wall);
		}
		else {
			finish(true, true);
		}
	}

	private void onBounce (GameObject wall) {
		if (_done || wall == null || !isLive()) return;
		if (wall.GetComponent<Entity>() != null) {
			hitUnit(wall);
			return;
		}
		if (wall.layer == LayerMask.NameToLayer("Destructibles")) {
			hitCover(wall);
			return;
		}
		if (_shoot != null) _shoot.OnBulletBounce(this);
		if (HP <= 0) {
			finish(false, true);
		}
		else if (!_cc.UseGravity) {
			face();
		}
	}

	/// <summary>
	/// Ends the bullet once: tells the weapon when asked, plays the Explosion (shaped by the
	/// weapon's ModifyImpact) and SfxExplode when asked, and lets the particles fade out.
	/// </summary>
	private void finish (bool notify, bool explode) {
		if (_done) return;
		_done = true;
		if (notify && _shoot != null) _shoot.OnBulletDestroyed(this);
		if (explode) {
			if (Explosion != null) {
				GameObject p = Instantiate(Explosion, transform.position, transform.rotation) as GameObject;
				GameObject stage = GameObject.Find("GameStage");
				if (stage != null) p.transform.SetParent(stage.transform);
				p.name = "BulletDestroyParticle";
				ParticleSystem ps = p.GetComponent<ParticleSystem>();
				if (ps != null) {
					if (_shoot != null) _shoot.ModifyImpact(ps);
					ps.Play();
				}
				p.AddComponent<ParticleAutoDestroy>();
			}
			if (SfxExplode != null) AudioManager.Instance.PlayOneShot(SfxExplode, 0.3f);
		}
		DetachParticle();
		Destroy(gameObject);
	}

	private ParticleSystem childParticle (string name) {
		Transform t = transform.Find(name);
		return t != null ? t.GetComponent<ParticleSystem>() : null;
	}

	private void detach (ParticleSystem ps) {
		if (ps == null) return;
		if (!ps.gameObject.activeSelf) {
			Destroy(ps.gameObject);
			return;
		}
		ps.Stop();
		GameObject stage = GameObject.Find("GameStage");
		ps.transform.SetParent(stage != null ? stage.transform : null, true);
		ps.gameObject.AddComponent<ParticleAutoDestroy>();
	}
}
