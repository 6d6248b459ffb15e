/*
 * Points a UI arrow at the nearest "Enemy"-tagged object and pins it to the edge of a 768 by 432
 * rectangle centred on the anchor. A coroutine started in Start rescans once per second while
 * AutoUpdate is true, keeping the enemy closest to the camera. Update rotates the arrow to the
 * camera-to-target angle, places it with edgeOfView and shows its Image only for targets that are
 * off-screen and more than 10 units away. Once the target is gone, the arrow hides itself when
 * AutoUpdate is true and destroys itself when it is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyLocator : MonoBehaviour
{
    public GameObject Camera;
    public GameObject Target;
    public bool AutoUpdate = true;
    /// <summary>
    /// Width and height of the area the arrow is clamped to, in anchored-position units measured
    /// from the centre.
    /// </summary>
    private Vector2 _screenArea;

    void Awake()
    {
        Camera = GameObject.FindGameObjectWithTag("MainCamera");
        Target = null;
        _screenArea = new Vector2(768f, 432.00003f);
    }
    void Start()
    {
        StartCoroutine(searchTarget());
    }

    private IEnumerator searchTarget() {
        // AutoUpdate is checked once per second, and the loop never restarts after it turns false.
        while (this.gameObject != null && AutoUpdate) {
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            // Enemies 999 or more units away are never picked, and Target is not cleared, so a
            // scan that finds nothing keeps the previous target.
            float minDist = 999;
            foreach (GameObject go in enemies) {
                float dist = GOMacros.getDistanceTo(go, Camera);
                if (dist < minDist) {
                    this.Target = go;
                    minDist = dist;
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A target counts as alive only while it exists and has an enabled Entity.
        bool targetAlive = Target != null && Target.GetComponent<Entity>() != null && Target.GetComponent<Entity>().enabled == true;

        if (Camera != null && targetAlive) {
            Vector3 newAngle = this.gameObject.transform.eulerAngles;
            newAngle.z = GOMacros.getAngleTo(Camera, Target);
            this.gameObject.transform.eulerAngles = newAngle;
            this.gameObject.GetComponent<RectTransform>().anchoredPosition = edgeOfView(_screenArea, newAngle.z);

            // True when no camera renders the target; the arrow shows only for off-screen targets
            // more than 10 units away.
            bool showArrow = !Target.GetComponentInChildren<Renderer>().isVisible;
            showArrow &= GOMacros.getDistanceTo(Target, Camera) > 10;
            this.gameObject.GetComponent<Image>().enabled = showArrow;
        }

        if (AutoUpdate && !targetAlive) {
            this.gameObject.GetComponent<Image>().enabled = false;
        }

        // With AutoUpdate false the arrow follows a fixed target and removes itself once that
        // target is gone.
        if (!AutoUpdate && !targetAlive) {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Returns where a ray from the rectangle's centre at angle deg meets its border, after
    /// bringing the angle into the range -pi to pi. For example, 10° gives side 1 and the point
    /// (384, 384·tan10° ≈ 67.7).
    /// </summary>
    private Vector2 edgeOfView (Vector2 rect, float deg) {
        float pi = Mathf.PI;
        float tau = pi * 2f;
        float rad = Mathf.Deg2Rad * deg;
        while (rad < -pi) rad += tau;
        while (rad > pi) rad -= tau;

        // This is the angle to the top-right corner, about 0.512 rad (29.4°) for 768 by 432, and
        // it splits the four sides.
        float rectAtan = Mathf.Atan2 (rect.y, rect.x);
        float tanFov = Mathf.Tan (rad);
        int side;
        // Side 1 is the right edge, side 4 the top, side 3 the left and side 2 the bottom.
        if (rad > -rectAtan && rad <= rectAtan) {
            side = 1;
        } else if (rad > rectAtan && rad <= pi - rectAtan) {
            side = 4;
        } else if (rad > pi - rectAtan || rad <= -(pi - rectAtan)) {
            side = 3;
        } else {
            side = 2;
        }

        Vector2 point = Vector2.zero;
        float signX = 1f;
        float signY = -1f;
        switch (side) {
            case 1:
                signY = 1f;
                break;
            case 2:
                signX = -1f;
                break;
            case 3:
                signX = -1f;
                break;
            case 4:
                signY = 1f;
                break;
        }

        // On the left and right edges x is fixed at ±w/2 and y follows tan. On the top and bottom,
        // y is fixed at ±h/2 and x is h/(2·tan); for example, -60° gives x = -216/(-1.732) ≈ 124.7
        // and y = -216.
        if (side == 1 || side == 3) {
            point.x += signX * (rect.x / 2f);
            point.y += signY * (rect.x / 2f) * tanFov;
        } else {
            point.x += signX * (rect.y / (2f * tanFov));
            point.y += signY * (rect.y / 2f);
        }
        return point;
    }
}
