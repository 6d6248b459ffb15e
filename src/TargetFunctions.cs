/*
 * Extension methods on GameObject for tag-based targeting, where Enemy-tagged objects aim at the
 * Players layer and Player-tagged ones aim at the Enemies layer. They cover the sprite offset, the
 * layer mask for a tag, target filtering, arc checks and a line-of-sight raycast that reuses that
 * mask.
 */
using UnityEngine;

public static class TargetFunctions {
    /// <summary>
    /// Gives the first SpriteRenderer found, plus one parent level. A sprite at (0, 0.5) under a
    /// child at (1, 0) gives (1, 0.5), and a renderer on go itself gives zero.
    /// </summary>
    public static Vector2 getSpriteOffset(this GameObject go) {
        if (go == null) return new Vector2();
        var sr = go.GetComponentInChildren<SpriteRenderer>();
        if (sr != null && sr.gameObject != go) {
            Vector2 spriteoffset = new Vector2(sr.gameObject.transform.localPosition.x, sr.gameObject.transform.localPosition.y);
            if (sr.gameObject.transform.parent != go.transform) {
                spriteoffset.x += sr.gameObject.transform.parent.localPosition.x;
                spriteoffset.y += sr.gameObject.transform.parent.localPosition.y;
            }
            return spriteoffset;
        }

        return new Vector2();
    }

    public static int getTargetMask(this GameObject go) {
        if (go.tag == "Enemy") return 1 << LayerMask.NameToLayer("Players");
        if (go.tag == "Player") return 1 << LayerMask.NameToLayer("Enemies");
        return 0;
    }

    /// <summary>
    /// Only box colliders count. Enemies accept Player-tagged targets. Players accept anything with
    /// an enabled Entity, any Enemy-tagged object and, when intercept is set, bullets fired by an
    /// enemy.
    /// </summary>
    public static bool isValidTarget(this GameObject go, Collider2D target, bool intercept) {
        if (target == null) return false;
        bool isBox = ((target != null) && (target as BoxCollider2D));
        if (go.tag == "Enemy")
            return isBox
                && target.gameObject.tag == "Player";
        if (go.tag == "Player") {
            var bullet = target.gameObject.GetComponent<Bullet>();
            bool isAlive = target.gameObject.GetComponent<Entity>() != null
                && target.gameObject.GetComponent<Entity>().enabled;
            bool isValid = target.gameObject.tag == "Enemy" || ((bullet != null) && bullet.Source != null && bullet.Source.tag == "Enemy" && intercept);
            return isBox
                && (isAlive
                || isValid);
        }

        return false;
    }

    /// <summary>
    /// Needs a SpriteRenderer on go or a child. A flipped sprite turns the angle 180 degrees, and
    /// the result is true within half the arc of zero: 170 flipped becomes 350, which passes for
    /// arc 40 because 350 &gt; 340.
    /// </summary>
    public static bool isValidAngle(this GameObject go, float angleDeg, float angleArc) {
        if (go.GetComponentInChildren<SpriteRenderer>().flipX) {
            angleDeg += 180;
            if (angleDeg > 360) {
                angleDeg -= 360;
            }
        }
        if (angleDeg < 0) {
            angleDeg += 360;
        }
        return angleDeg > 360 - angleArc * 0.5f || angleDeg < 0 + angleArc * 0.5f;
    }

    public static bool checkLineOfSight(this GameObject go, Collider2D c, Vector2 source, float angle, float length) {
        int targetmask = 1 << LayerMask.NameToLayer("Destructibles");
        targetmask |= (1 << LayerMask.NameToLayer("Obstacles"));
        targetmask |= go.getTargetMask();
        RaycastHit2D[] hits = Physics2D.RaycastAll(source
        ,new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad) * length, Mathf.Sin(angle * Mathf.Deg2Rad) * length)
        , length
        , targetmask);
        if (hits.Length == 0) return false;
        bool hasHit = false;
        // Only the first returned hit is tested, and sight holds when it lies on neither
        // Destructibles nor Obstacles.
        for (int i = 0; i < 1 && i < hits.Length; i++) {
            hasHit = hasHit
                || (hits[i].collider.gameObject.layer != LayerMask.NameToLayer("Destructibles")
                && hits[i].collider.gameObject.layer != LayerMask.NameToLayer("Obstacles"));
        }

        return hasHit;
    }
}
