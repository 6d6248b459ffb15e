/*
 * Turns the boss into a burning wreck when its Entity reports death. The death handler is
 * subscribed in Start, so the particle prefab loaded in Awake is ready by the time it fires. The
 * handler pays out coins, counts the boss kill, slows time for one second around an explosion
 * effect, and then recasts the body as background scenery.
 */
using UnityEngine;

public class BossDeathDrops : MonoBehaviour
{
	Object _spawnParticle = null;

	void Awake()
	{
		this._spawnParticle = AssetManager.Instance.Load("Particles/GalakZ/GalakZ");
	}

	void Start()
	{
		this.gameObject.GetComponent<Entity>().EntityOnDeath += this.EntityOnDeath;
	}

	void Update()
	{
	}

	public void EntityOnDeath(Bullet bullet)
	{
		// The spawn rate is scaled by 1.5, truncated to an int, and then multiplied by five, so a
		// rate of 3 gives (int)4.5 = 4, which becomes 20 coins.
		int coinSpawnNum = (int) (GameManager.Instance.CoinSpawnRate(this.gameObject.transform.position) * 1.5f);
		coinSpawnNum *= 5;
		GameManager.Instance.SpawnCoins(coinSpawnNum, 7, this.gameObject.transform.position);

		AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_BOSSES, 1);

		GameObject deathStart = GameObject.Instantiate(_spawnParticle, Vector3.zero, new Quaternion()) as GameObject;
		deathStart.transform.SetParent(this.gameObject.transform, false);

		// Game speed stays halved until the delayed callback below sets it back to 1.
		Time.timeScale = 0.5f;
		LeanTween.delayedCall(this.gameObject, 1, () =>
		{
			GameObject deathfin = GameObject.Instantiate(_spawnParticle, this.gameObject.transform.position, new Quaternion()) as GameObject;
			deathfin.transform.SetParent(GameObject.Find("GameStage").transform);;
			Time.timeScale = 1;
		});

		gameObject.GetComponent<AnimatorBase>().Play("Crash");
		// From here the wreck collides only with obstacles and is drawn and layered as a doodad,
		// so it no longer acts as an enemy.
		gameObject.GetComponent<CollisionControl2D>().CollisionMask = 1 << LayerMask.NameToLayer("Obstacles");
		gameObject.layer = LayerMask.NameToLayer("Doodads");
		gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Doodads";
		for(int i = 0; i != 5; ++i)
		{
			var go = GameObject.Instantiate(AssetManager.Instance.Load("DoodadFire"), gameObject.transform.position, gameObject.transform.rotation) as GameObject;
			go.GetComponent<ParticleSystem>().Play();
			go.transform.SetParent(gameObject.transform);
			Vector2 size = gameObject.GetComponent<BoxCollider2D>().size;
			// Each of the five fires lands at a random local point within plus or minus the
			// collider size on each axis, which is twice the collider's half-extent.
			go.transform.localPosition = new Vector3(UnityEngine.Random.Range(-size.x, size.x), UnityEngine.Random.Range(-size.y, size.y), 1);
		}
	}
}
