/*
 * Locks a boss room while the player stands in it and at least one boss is alive, and unlocks it
 * once the bosses are dead or the player has escaped. A coroutine polls about three times a second
 * and starts doorLock or doorUnlock as needed. doorLock shows a warning, closes the doors, and
 * plays a teleport effect at each boss, then chains to endWarning, which wakes the bosses and
 * points the boss health bar at them. The _isAnimating flag stops the poll from starting new
 * transitions while one is running, and _locked makes the lock and unlock coroutines do nothing
 * when the room is already in that state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossRoomLock : MonoBehaviour
{
    /// <summary>
    /// These bosses are hidden in Start and enabled only once the lock sequence finishes; the poll
    /// drops dead ones from the list.
    /// </summary>
    public List<GameObject> BossUnits = new List <GameObject>();
    private bool _locked = false;
    Object _spawnParticle = null;
    /// <summary>
    /// This flag is set once a lock has begun. Until then, the player trigger covers only the
    /// middle half of the room's width.
    /// </summary>
    bool _wasActivated = false;
    /// <summary>
    /// True while a lock or unlock sequence runs; the poll skips its decision during that time.
    /// </summary>
    bool _isAnimating = false;
    GameObject _bossLife = null;
    void Start()
    {
        this._spawnParticle = AssetManager.Instance.Load("Particles/teleport_weld/tp_anim");
        this._wasActivated = false;
        this._isAnimating = false;
        StartCoroutine(this.doorLocks());
        foreach (GameObject unit in BossUnits)
        {
            unit.SetActive(false);
        }
        // Both the CanvasUI object and its BossLife child must exist when Start runs, because Find
        // returning null here would throw.
        this._bossLife = GameObject.Find("CanvasUI").transform.Find("BossLife").gameObject;
        _bossLife.SetActive(false);
    }

    void Update()
    {
    }

    IEnumerator doorLocks()
    {
        // The first check runs three seconds after Start, and later checks follow every 0.33
        // seconds.
        yield return new WaitForSeconds(3f);
        while (true)
        {
            Vector3 min = this.gameObject.GetComponent<BoxCollider2D>().bounds.min;
            Vector3 max = this.gameObject.GetComponent<BoxCollider2D>().bounds.max;
            // The area is pulled in by one unit at the top and bottom. Before activation it is
            // also cut by half the extent on each side, so a room 20 wide (extent 10) gets a
            // trigger 10 wide around its center.
            min.y += 1;
            max.y -= 1;
            if (!this._wasActivated)
            {
                min.x += this.gameObject.GetComponent<BoxCollider2D>().bounds.extents.x*0.50f;
                max.x -= this.gameObject.GetComponent<BoxCollider2D>().bounds.extents.x*0.50f;
            }

            if (!_isAnimating)
            {
                // Player colides with hidden doors
                Collider2D[] player = Physics2D.OverlapAreaAll(min, max, 1 << LayerMask.NameToLayer("Players"));

                // Enemies collide with real boundaries, but not real doors
                Collider2D[] enemies = Physics2D.OverlapAreaAll(this.gameObject.GetComponent<BoxCollider2D>().bounds.min, 
                                                                this.gameObject.GetComponent<BoxCollider2D>().bounds.max, 
                                                                1 << LayerMask.NameToLayer("Enemies"));

                // Dead bosses are removed from List
                List<GameObject> units = new List<GameObject>(BossUnits);
                // x advances only when nothing was removed, because Remove shifts the next element
                // into index x.
                for (int x = 0; x < units.Count;)
                {
                    if (units[x].GetComponent<Entity>().IsDead())
                    {
                        units.Remove(units[x]);
                        units.TrimExcess();
                    }
                    else
                    {
                        x++;
                    }
                }
                this.BossUnits = units;

                // The branches are checked in order and only the first that matches runs; a player
                // in the trigger does not stop the unlock once no bosses or enemies are left.
                if (this.BossUnits.Count == 0 && enemies.Length == 0)
                {
                    // Boss is dead, or was never activated
                    StartCoroutine(doorUnlock());
                }
                else if ((player.Length > 0))
                {
                    // Player is inside door trigger-volume, but bosses are all stil alive
                    StartCoroutine(doorLock());
                }
                else if (player.Length == 0 && enemies.Length == 0 && !this._wasActivated)
                {
                    // Player is outside door trigger-volume, but bosses are all stil alive
                    StartCoroutine(doorUnlock());
                }
                else if (player.Length == 0 && enemies.Length >= 0 && this._wasActivated)
                {
                    // Player was in middle of boss fight, and has escaped the fight
                    this._wasActivated = false;
                    StartCoroutine(doorUnlock());
                }
            }

            yield return new WaitForSeconds(.33f);
        }
    }

    IEnumerator doorUnlock()
    {
        // Calling this on a room that is already unlocked does nothing and leaves _isAnimating
        // unchanged.
        if (this._locked)
        {
            this._isAnimating = true;
            this._locked = false;
            yield return new WaitForSeconds(3);
            // While this component is disabled, the unlock waits and checks again every 1.5
            // seconds instead of going ahead.
            while (!this.enabled)
            {
                yield return new WaitForSeconds(1.5f);
            }
            this._locked = false;

            this.gameObject.GetComponent<RoomBehaviour>().SetDoorsEnabled(false);
            foreach (GameObject unit in this.BossUnits)
            {
                // Bosses are hidden with their tweens paused and their shooters disabled, ready to
                // be revealed by the next lock.
                LeanTween.pause(unit);
                unit.SetActive(false);
                foreach (ShootBase s in unit.GetComponentsInChildren<ShootBase>())
                {
                    s.enabled = false;
                }
            }
            this._isAnimating = false;
            this._bossLife.SetActive(false);
            // Clearing the target unhooks the health bar from any boss.
            _bossLife.GetComponent<BossLifeHandler>().SetTarget(null);
        }
    }

    IEnumerator doorLock()
    {
        if (!this._locked)
        {
            this._isAnimating = true;
            // Setting _wasActivated widens the player trigger to the full room for later polls.
            this._wasActivated = true;
            this._locked = true;
            var go = GameObject.Find("CanvasTransition").transform.Find("Warning").gameObject;
            go.SetActive(true);
            // The warning starts flat and grows to full height over 0.1 seconds, pulsing for 6
            // seconds.
            go.SetScale(1, 0, 1);
            LeanTween.scaleY(go, 1, 0.1f);
            go.transform.Find("Image").gameObject.AddComponent<PulseSprite>().SetDuration(6f);
            yield return new WaitForSeconds(1f);


            while (!this.enabled)
            {
                yield return new WaitForSeconds(.5f);
            };
            // The doors close about one second after the warning appears, and later still if the
            // component is disabled.
            this.gameObject.GetComponent<RoomBehaviour>().SetDoorsEnabled(true);

            yield return new WaitForSeconds(2f);
            while (!this.enabled)
            {
                yield return new WaitForSeconds(1);
            }

            // Each boss gets a teleport effect at 1.7 scale at its spot, about two seconds after
            // the doors close.
            foreach (GameObject unit in this.BossUnits)
            {
                ((GameObject)GameObject.Instantiate(this._spawnParticle, unit.transform.position, new Quaternion())).SetScale(1.7f,1.7f,1.7f);
            }
            // Started as a separate coroutine, so doorLock ends here while _isAnimating stays true
            // until endWarning finishes.
            StartCoroutine(endWarning());
        }
    }

    IEnumerator endWarning()
    {
        yield return new WaitForSeconds(2.5f);
        while (!this.enabled)
        {
            yield return new WaitForSeconds(1.25f);
        }
        foreach (GameObject unit in this.BossUnits)
        {
            unit.SetActive(true);
            LeanTween.resume(unit);
            foreach (ShootBase shooter in unit.GetComponentsInChildren<ShootBase>())
            {
                shooter.enabled = true;
                shooter.Reinitialize();
            }
            // The health bar ends up tracking the last boss in the list, because every loop pass
            // overwrites the target.
            this._bossLife.SetActive(true);
            this._bossLife.GetComponent<BossLifeHandler>().SetTarget(unit);
        }
        // Find runs again here, so the shrink happens only if the Warning object still exists.
        if (GameObject.Find("CanvasTransition").transform.Find("Warning"))
        {
            LeanTween.scaleY(GameObject.Find("CanvasTransition").transform.Find("Warning").gameObject, 0, 0.1f);
        }
        this._isAnimating = false;
    }
}
