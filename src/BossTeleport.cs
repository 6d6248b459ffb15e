/*
 * Makes a boss vanish for three seconds and reappear at a random spot in its room after every
 * _hitMax health hits. The Entity damage and death events are subscribed in Start. The damage
 * handler counts hits, switches off the boss's physics, shooting, and collider, picks the new
 * position, and then the teleport coroutine restores everything and moves the boss there. Death
 * pays out a fixed spray of coins and counts the boss kill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossTeleport : MonoBehaviour
{
    /// <summary>
    /// Number of health hits that triggers a teleport. It is matched with equality, so it needs to
    /// be at least 1 to ever fire.
    /// </summary>
    public int _hitMax = 10;
    private int _hitCounter;
    private Vector3 _newPos;
    Object _spawnParticle;

    void Awake()
    {
        this._spawnParticle = AssetManager.Instance.Load("EnemyTeleport");
    }

    void Start()
    {
        this.gameObject.GetComponent<Entity>().EntityOnHealthDamage += this.EntityOnHealthDamage;
		this.gameObject.GetComponent<Entity>().EntityOnDeath += this.EntityOnDeath;
    }

    void Update()
    {
    }

	public void EntityOnDeath(Bullet bullet)
	{
		// Ten temporary coins worth 5 each appear one unit above the boss and are flung upward at
		// random speeds.
		for(int i = 0; i != 10; ++i)
		{
			GameObject newCoin = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("LevelDesign/GameStage/Objects/Coins"));
			newCoin.GetComponent<PickUpCoin>().Value = 5;
			newCoin.GetComponent<PickUpCoin>().Temporary = true;
			newCoin.transform.SetParent(GameObject.Find("GameStage").transform);
			newCoin.transform.position = this.gameObject.transform.position + new Vector3(0, 1, 0);
			newCoin.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(Random.Range(-10f, 10f), Random.Range(10f, 30f), 0));
		}
        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_BOSSES, 1);
	}

    public void EntityOnHealthDamage(Bullet bullet)
    {
        this._hitCounter++;

        // Hits that arrive while the boss is vanished are counted as well; the coroutine resets
        // the counter to zero when it finishes.
        if(this._hitCounter == _hitMax)
        {
            this.gameObject.GetComponent<Entity>().enabled = false;
            this.gameObject.GetComponent<CollisionControl2D>().enabled = false;
            foreach(ShootBase shooter in this.gameObject.GetComponentsInChildren<ShootBase>())
            {
                shooter.enabled = false;
            }
            this.gameObject.GetComponent<VisionMesh>().enabled = false;
            this.gameObject.GetComponent<BoxCollider2D>().enabled = false;

            // The flash lasts 3 seconds, the same as the wait in the teleport coroutine.
            this.gameObject.AddComponent<FlashSpriteColor>().SetDuration(3f);

            //Check room bounds
            
            Vector2 boundaryroom = this.gameObject.transform.parent.gameObject.GetComponent<RoomBehaviour>().Size;
            // The position is local to the parent room, which must carry a RoomBehaviour. For a
            // room of 20 by 10, x falls between -7 and 7, and y uses the int Range 4 to 9, minus
            // 5, giving -1 to 4.
            this._newPos = new Vector3(Random.Range(3.0f - (boundaryroom.x/2), -3.0f + (boundaryroom.x/2)), Random.Range(4, 10) - (boundaryroom.y/2));
            
            // The teleport effect plays at once at the destination, shown in world space by adding
            // the room's position.
            GameObject.Instantiate(this._spawnParticle, this._newPos + this.gameObject.transform.parent.position, new Quaternion());
            
            StartCoroutine(teleport());
        }
    }

    IEnumerator teleport()
    {
        yield return new WaitForSeconds(3f);
        this._hitCounter = 0;
        this.gameObject.GetComponent<Entity>().enabled = true;
        this.gameObject.GetComponent<CollisionControl2D>().enabled = true;

        foreach (ShootBase shooter in this.gameObject.GetComponentsInChildren<ShootBase>())
        {
            shooter.enabled = true;
            shooter.Reinitialize();
        }

        this.gameObject.GetComponent<VisionMesh>().enabled = true;
        this.gameObject.GetComponent<BoxCollider2D>().enabled = true;
        // The move happens only after the components are switched back on, so the boss reappears
        // at the marked spot.
        this.gameObject.transform.localPosition = this._newPos;
    }
}
