/*
 * Base class for pickups. While the object's renderer is visible, FixedUpdate checks a circle of
 * _radius around it for a Players-layer collider whose CharControl accepts player input. When it
 * finds one, it passes that player to doPickup, which subclasses override.
 */
using UnityEngine;

public class PickUpBase : MonoBehaviour
{
    protected GameObject _owner;
    protected float _radius = 1.0f;

    protected Renderer sn;

	// Use this for initialization
	void Start ()
    {
	
	}

    protected void FixedUpdate()
    {
        if (sn == null)
        {
            // The renderer is looked up on the first step and cached for later steps.
            sn = gameObject.GetComponent<Renderer>();
        }

        if (sn.isVisible)
        {
            // OverlapCircle returns one collider, so only one player is passed per step.
            Collider2D cc = Physics2D.OverlapCircle(GOMacros.getGlobalPos(this.gameObject), _radius, 1 << LayerMask.NameToLayer("Players"));

            if (cc != null && cc.gameObject.GetComponent<CharControl>() != null && cc.gameObject.GetComponent<CharControl>().ReceivePlayerInput)
            {
                this.doPickup(cc.gameObject);
            }
        }
    }

    protected virtual void doPickup(GameObject go)
    {
    }
}
