/*
 * Runs on each spawned growth. It counts down Source.GrowthDuration and then destroys itself with
 * a small burst. While alive, it knocks back and hits each enemy once, removes older growths from
 * other clusters and, if Source allows it, removes enemy bullets.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrowPassive : MonoBehaviour
{
    public GrowShoot Source;
    public float Id;
    public float Age;
    private float _timeout = 1.5f;

    private List<GameObject> _targets;

    // Use this for initialization
    void Start()
    {
        // Age uses real time, while the countdown uses scaled Time.deltaTime.
        Age = Time.realtimeSinceStartup;
        _targets = new List<GameObject>();

        _timeout = Source.GrowthDuration;
    }

    // Update is called once per frame
    void Update()
    {
        _timeout -= Time.deltaTime;
        if (_timeout <= 0f)
        {
            Destroy(this.gameObject);
        }
    }

    void OnDestroy()
    {
        Source.explodeParticle(this.gameObject, 0.25f);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        BoxCollider2D otherBox = other as BoxCollider2D;

        if (otherBox == null)
        {
            return;
        }

        GrowPassive bulletPassive = otherBox.GetComponent<GrowPassive>();
        Entity targetScript = otherBox.gameObject.GetComponent<Entity>();
        Bullet targetBullet = otherBox.gameObject.GetComponent<Bullet>();

        //Variation Passed Check
        if (bulletPassive != null && bulletPassive.Id != Id && bulletPassive.Age < Age)
        {
            // A growth with a different Id (from another createGrowth call) that was made earlier
            // is destroyed. Newer clusters displace older ones, while siblings sharing an Id stay.
            Destroy(otherBox.gameObject);
        }

        //Check if enemy and not already hit
        if (otherBox.gameObject.tag == "Enemy" && !_targets.Contains(otherBox.gameObject))
        {
            // _targets keeps this growth from hitting the same enemy twice, and the damage is
            // always 1.
            _targets.Add(otherBox.gameObject);
            Source.DoKnockback(this.gameObject, otherBox.gameObject, Source.KnockbackForce, Source.KnockbackForce, 0.1f);

            if (targetScript != null)
            {
                targetScript.TakeDamage(1, ShootBase.CreateDummy(Source.gameObject), Source.gameObject);
                Source.explodeParticle(this.gameObject, 1f);
            }
        }

        //Bullet Intercept
        if (Source.BulletIntercept && targetBullet != null && targetBullet.Source.gameObject.tag == "Enemy")
        {
            Destroy(otherBox.gameObject);
        }
    }
}
