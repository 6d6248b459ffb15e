/*
 * When the boss's vision locks on, it sends SpawnEnemy up the hierarchy once or twice, depending
 * on how many EnemyAIBase components sit under its parent; the count is taken again before the
 * second send.
 */
using UnityEngine;

public class BossVisionSpawn : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    void OnVisionLocked()
    {
        if (this.gameObject.transform.parent.gameObject.GetComponentsInChildren<EnemyAIBase>().Length < 2)
        {
            this.gameObject.SendMessageUpwards("SpawnEnemy", null, SendMessageOptions.DontRequireReceiver);
        }
        if (this.gameObject.transform.parent.gameObject.GetComponentsInChildren<EnemyAIBase>().Length < 3)
        {
            this.gameObject.SendMessageUpwards("SpawnEnemy", null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
