/*
 * Runs a two-door loading curtain with a fading loading overlay. Start either shows the doors
 * closed with the overlay opaque or hides them open with the overlay clear. If the scene starts
 * closed and InitialAnimate is set, the doors open automatically after a short delay.
 * StartTransition picks the door sprite, sets the start and end offsets, and fades the overlay.
 * Update then slides both doors over 0.33 seconds, mirrored about the centre.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingTransition : MonoBehaviour
{
    /// <summary>
    /// When true, the scene starts with the doors closed and the overlay fully opaque; when false,
    /// the doors and overlay start hidden.
    /// </summary>
    public bool InitialOut = true;
    /// <summary>
    /// Only read together with InitialOut, so it has no effect when the scene starts open.
    /// </summary>
    public bool InitialAnimate = true;

    public GameObject DoorLeft;
    public GameObject DoorRight;
    public GameObject FadeLoad;

    /// <summary>
    /// Door offsets from the centre: each door sits at -offset or +offset on x. 448 is the closed
    /// position and 1280 the open one.
    /// </summary>
    private float _prevPos;
    private float _targetPos;
    /// <summary>
    /// Set by StartTransition; Update moves the doors only while this is true and less than 0.33 s
    /// has passed.
    /// </summary>
    private bool _willUpdate;
    private float _currentTime;
    /// <summary>
    /// Remembers the direction so Update can hide the doors once they have finished opening.
    /// </summary>
    private bool _transitionIn;

    // Use this for initialization
    void Start()
    {
        _willUpdate = false;
        _currentTime = 0;
        // Sets the progress bar to zero width (x scale 0), keeping its height.
        FadeLoad.transform.Find("Bar").localScale = new Vector3(0, 1, 1);

        if (InitialOut)
        {
            _prevPos = 448;
            _targetPos = 1280;

            DoorLeft.SetActive(true);
            DoorRight.SetActive(true);
            FadeLoad.SetActive(true);
            // The overlay root and each of its named children are set fully opaque, so the screen
            // starts covered.
            GOMacros.SetColor(FadeLoad, 255, 255, 255, 255);
            GOMacros.SetColor(FadeLoad.transform.Find("Dim").gameObject, 255, 255, 255, 255);
            GOMacros.SetColor(FadeLoad.transform.Find("Text").gameObject, 255, 255, 255, 255);
            GOMacros.SetColor(FadeLoad.transform.Find("Bar").gameObject, 255, 255, 255, 255);
            GOMacros.SetColor(FadeLoad.transform.Find("BarBG").gameObject, 255, 255, 255, 255);
        }
        else
        {
            _prevPos = 1280;
            _targetPos = 448;
            DoorLeft.SetActive(false);
            DoorRight.SetActive(false);
            FadeLoad.SetActive(false);
            GOMacros.SetColor(FadeLoad, 255, 255, 255, 0);
            GOMacros.SetColor(FadeLoad.transform.Find("Dim").gameObject, 255, 255, 255, 0);
            GOMacros.SetColor(FadeLoad.transform.Find("Text").gameObject, 255, 255, 255, 0);
            GOMacros.SetColor(FadeLoad.transform.Find("Bar").gameObject, 255, 255, 255, 0);
            GOMacros.SetColor(FadeLoad.transform.Find("BarBG").gameObject, 255, 255, 255, 0);
        }

        // The left door uses the negated offset, so both doors move the same distance in opposite
        // directions.
        DoorLeft.GetComponent<RectTransform>().anchoredPosition = new Vector2(-_prevPos, 0);
        DoorRight.GetComponent<RectTransform>().anchoredPosition = new Vector2(_prevPos, 0);

        StartCoroutine(initOut());
    }

    IEnumerator initOut()
    {
        // After 0.2 s the doors open only if the scene started closed and InitialAnimate is set.
        yield return new WaitForSeconds(0.2f);
        if (InitialOut && InitialAnimate)
        {
            StartTransition(true);
        }
    }

    /// <summary>
    /// transitionIn true opens the doors (448 to 1280) and fades the overlay out; false closes them
    /// (1280 to 448) and fades it in. The bar is reset to zero width each time.
    /// </summary>
    public void StartTransition(bool transitionIn = false)
    {
        FadeLoad.transform.Find("Bar").localScale = new Vector3(0, 1, 1);

        Sprite loading = AssetManager.Instance.LoadSprite("Sprites/Stages/Stage" + GameManager.Instance.TileSet + "/loading");

        // A TileSet number past the sector count falls back to the Stage1 loading sprite,
        // replacing the one loaded above.
        if (GameManager.Instance.TileSet > SagaMapManager.Instance.Sectors.Count)
        {
            loading = AssetManager.Instance.LoadSprite("Sprites/Stages/Stage1/loading");
        }

        DoorLeft.GetComponent<Image>().sprite = loading;
        DoorRight.GetComponent<Image>().sprite = loading;
        // Both doors are activated in either direction, so a closing transition starts from doors
        // that are visible but still off-screen at 1280.
        DoorLeft.SetActive(true);
        DoorRight.SetActive(true);

        _transitionIn = transitionIn;
        if (transitionIn)
        {
            _prevPos = 448;
            _targetPos = 1280;
            LeanTween.alpha(FadeLoad.GetComponent<RectTransform>(), 0, 0.2f);
            LeanTween.alpha(FadeLoad.transform.Find("Dim").gameObject.GetComponent<RectTransform>(), 0, 0.2f);
            // Only the Text tween deactivates FadeLoad when it completes; the other four tweens
            // share its 0.2 s duration, so they end together.
            LeanTween.alpha(FadeLoad.transform.Find("Text").gameObject.GetComponent<RectTransform>(), 0, 0.2f).setOnComplete(() =>
            {
                FadeLoad.SetActive(false);
                return;
            });
            LeanTween.alpha(FadeLoad.transform.Find("Bar").gameObject.GetComponent<RectTransform>(), 0, 0.2f);
            LeanTween.alpha(FadeLoad.transform.Find("BarBG").gameObject.GetComponent<RectTransform>(), 0, 0.2f);
        }
        else
        {
            _prevPos = 1280;
            _targetPos = 448;

            FadeLoad.SetActive(true);
            // The overlay root, Dim and Text fade in after a 0.3 s delay, while Bar and BarBG
            // start at once.
            LeanTween.alpha(FadeLoad.GetComponent<RectTransform>(), 1, 0.2f).setDelay(0.3f);
            LeanTween.alpha(FadeLoad.transform.Find("Dim").gameObject.GetComponent<RectTransform>(), 1, 0.2f).setDelay(0.3f);
            LeanTween.alpha(FadeLoad.transform.Find("Text").gameObject.GetComponent<RectTransform>(), 1, 0.2f).setDelay(0.3f);
            LeanTween.alpha(FadeLoad.transform.Find("Bar").gameObject.GetComponent<RectTransform>(), 1, 0.2f);
            LeanTween.alpha(FadeLoad.transform.Find("BarBG").gameObject.GetComponent<RectTransform>(), 1, 0.2f);

        }

        // Restarting the clock lets a new transition run even after an earlier one has ended.
        _currentTime = 0;
        _willUpdate = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (_willUpdate && _currentTime <= 0.33f)
        {
            _currentTime += Time.deltaTime;
            
            //START: Quadratic Easing Function
            float time = _currentTime;
            float begin = _prevPos;
            float change = _targetPos - _prevPos;
            float duration = 0.33f;
            float easeResult = 0;

            // Ease-in-out quadratic over 0.33 s, with time scaled to the range 0 to 2. When
            // opening (begin 448, change 832): at 0.165 s time is 1, the second branch gives 832/2
            // + 448 = 864; at 0.33 s time is 2, giving 448 + 832 = 1280.
            time /= (duration / 2);
            if (time < 1)
            {
                easeResult = change / 2 * time * time + begin;
            }
            else
            {
                time--;
                easeResult = -change / 2 * (time * (time - 2) - 1) + begin;
            }
            //END: Quadratic Easing Function

            DoorLeft.GetComponent<RectTransform>().anchoredPosition = new Vector2(-easeResult, 0);
            DoorRight.GetComponent<RectTransform>().anchoredPosition = new Vector2(easeResult, 0);
        }
        // Once the time has passed 0.33 s, updates stop. Doors are hidden only after opening, so
        // closed doors stay on screen.
        if(_currentTime > 0.33f)
        {
            _willUpdate = false;
            if(_transitionIn)
            {
                DoorLeft.SetActive(false);
                DoorRight.SetActive(false);
            }
        }
    }
}
