/*
 * Makes a UI element bob up and down forever. Start records the element's resting position and
 * waits a random 0 to 1 s before starting. From then on it moves 10 units up over 2 s, then back
 * over 2 s, in an endless loop. The random start keeps several hovering elements from moving in
 * step.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHover : MonoBehaviour
{
    private Vector2 _startPos;
    private LTDescr _tween;

    // Use this for initialization
    void Start()
    {
        // The resting position is read in Start, so any layout change made after Start is not used
        // as the base.
        _startPos = gameObject.GetComponent<RectTransform>().anchoredPosition;
        _tween = LeanTween.delayedCall(gameObject, Random.Range(0f, 1f), () =>
        {
            hover();
            return;
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    void hover()
    {
        // Both actions are declared first so each lambda can capture the other variable, which is
        // assigned afterwards.
        System.Action up = () => { };
        System.Action down = () => { };
        up = () =>
        {
            LeanTween.move(this.gameObject.GetComponent<RectTransform>(), (_startPos + new Vector2(0, 10)), 2).setEase(LeanTweenType.easeOutQuad);
            // Each step schedules the next one 2 s later, matching the 2 s move, so up and down
            // alternate with no end.
            _tween = LeanTween.delayedCall(this.gameObject, 2f, down);
        };
        down = () =>
        {
            LeanTween.move(this.gameObject.GetComponent<RectTransform>(), (_startPos + new Vector2(0, 0)), 2).setEase(LeanTweenType.easeOutQuad);
            _tween = LeanTween.delayedCall(this.gameObject, 2f, up);
        };

        up();
    }

    void OnDestroy()
    {
    }
}
