/*
 * Controls the dotted path from one saga-map node to the next. Start loads the on and off glow
 * sprites that AnimateDots, VisitedDots and StopDots apply to the children of NextDots, so those
 * methods rely on Start having run first. createDots lays dot prefabs along a straight line toward
 * NextNode and pulses them with LeanTween. The Bézier helpers evaluate points on line, quadratic
 * and cubic curves.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapNodeHandler : MonoBehaviour {

    // previous node 
    public MapNodeHandler PrevNode;

    // next node
    public MapNodeHandler NextNode;

	// Next dots
	public GameObject NextDots;

    Sprite _inactiveDot;
    Sprite _activeDot;

	void Start () {
        _inactiveDot = Resources.Load<Sprite> ("UI/Map/asset_tube_glow_off");
        _activeDot = Resources.Load<Sprite> ("UI/Map/asset_tube_glow_on");
    }

	void Update () {

	}

	void createDots () {
        GameObject from = gameObject;
        GameObject to = NextNode.gameObject;
        Vector2 start = from.GetComponent<RectTransform> ().anchoredPosition;
        Vector2 end = to.GetComponent<RectTransform> ().anchoredPosition;
        // The dot count is the distance divided by 90, rounded up, plus one. For example, nodes
        // 300 units apart give ceil(3.33) + 1 = 5 dots.
        int num = (int) Mathf.Ceil (Mathf.Sqrt (Mathf.Pow (start.y-end.y, 2) + Mathf.Pow (start.x-end.x, 2)) / 90f) + 1;
        Vector2 lastpos = start;
        for (int i = 0; i < num; i ++) {
            // t steps by 1/num and stays below 1, so no dot lands exactly on the next node. With 5
            // dots, t is 0, 0.2, 0.4, 0.6 and 0.8.
            float t = 1f / (num) * i;
            GameObject go = (GameObject) Instantiate (Resources.Load ("UI/MapNodeDot"), Vector3.zero, new Quaternion ());
            RectTransform rt = go.GetComponent<RectTransform> ();
            rt.SetParent (gameObject.transform.parent);
            rt.localScale = new Vector3 (1, 1, 1);
            Vector2 pos = getBezierLine (t, start, end);
            rt.anchoredPosition = pos;
            // Each dot is rotated to face away from the previous dot. The first dot's lastpos
            // equals its own position, so Atan2(0, 0) gives it angle 0.
            float angle = Mathf.Atan2 (pos.y-lastpos.y, pos.x-lastpos.x) * Mathf.Rad2Deg;
            rt.localEulerAngles = new Vector3 (0f, 0f, angle);
            lastpos = pos;
            // up and down are declared before being assigned so each lambda can refer to the
            // other. Each runs the other when its tween completes, making an endless
            // grow-and-shrink pulse.
            System.Action up = () => { return; };
            System.Action down = () => { return; };
            up = () => {
                LeanTween.scale (rt, new Vector3 (2f, 2f, 2f), 0.3f).setDelay (0.2f * i).setOnComplete (down);
            };
            down = () => {
                LeanTween.scale (rt, new Vector3 (1f, 1f, 1f), 0.3f).setOnComplete (up);
            };
            up ();
        }
        // Moving the node to the last sibling draws it above the dots just created under the same
        // parent.
        gameObject.transform.SetAsLastSibling ();
    }

    Vector2 getBezierLine (float t, Vector2 p0, Vector2 p1) {
        // Linear interpolation: t = 0 gives p0, t = 1 gives p1, and t = 0.5 gives the midpoint.
        return (1f - t) * p0 + t * p1;
    }

    /// <summary>
    /// Quadratic Bézier with p1 as the control point: (1-t)²p0 + 2(1-t)t·p1 + t²p2.
    /// </summary>
    Vector2 getBezierQuad (float t, Vector2 p0, Vector2 p1, Vector2 p2) {
        float tt2 = 1f - t;
        float tt2sqr = tt2 * tt2;
        float tsqr = t * t;
        return tt2sqr * p0 + 2f * tt2 * t * p1 + tsqr * p2;
    }

    /// <summary>
    /// Cubic Bézier with p1 and p2 as control points. Its four weights always add up to 1, so t = 0
    /// gives p0 and t = 1 gives p3.
    /// </summary>
    Vector2 getBezierCube (float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3) {
        float tt3 = 1f - t;
        float tt3sqr = tt3 * tt3;
        float tt3cub = tt3sqr * tt3;
        float tsqr = t * t;
        float tcub = tsqr * t;
        return tt3cub * p0 + 3 * tt3sqr * t * p1 + 3 * tt3 * tsqr * p2 + tcub * p3;
    }

	/// <summary>
	/// Adds a blinking MapDotHandler to each descendant of NextDots, delayed by that descendant's
	/// array index in seconds, so the dots light up one after another. NextDots itself is skipped.
	/// </summary>
	public void AnimateDots () {
        Transform[] ts = NextDots.GetComponentsInChildren<Transform>();
        for (int i = 0; i < ts.Length; i++) {
            if (ts [i].gameObject != NextDots) {
                MapDotHandler h = ts [i].gameObject.AddComponent<MapDotHandler>();
                h.ActiveDot = _activeDot;
                h.InactiveDot = _inactiveDot;
                h.Delay = i*1f;
            }
        }
    }

	/// <summary>
	/// Descendants at even indexes get the on sprite and odd ones the off sprite, giving a static
	/// alternating pattern. Returns at once when NextDots is unset.
	/// </summary>
	public void VisitedDots () {
        if (NextDots == null) {
            return;
        }
        Transform[] ts = NextDots.GetComponentsInChildren<Transform>();
        for (int i = 0; i < ts.Length; i++) {
            if (ts [i].gameObject != NextDots) {
                if (i % 2 == 0) {
                    ts [i].gameObject.GetComponent<Image>().sprite = _activeDot;
                } else {
                    ts [i].gameObject.GetComponent<Image>().sprite = _inactiveDot;
                }
            }
        }
    }

	/// <summary>
	/// Sets every dot to the off sprite; this does not remove any blinking MapDotHandler added by
	/// AnimateDots.
	/// </summary>
	public void StopDots () {
        if (NextDots == null) {
            return;
        }
        Transform[] ts = NextDots.GetComponentsInChildren<Transform>();
        for (int i = 0; i < ts.Length; i++) {
            if (ts [i].gameObject != NextDots) {
                ts [i].gameObject.GetComponent<Image>().sprite = _inactiveDot;
            }
        }
    }
}
