/*
 * Loops a highlight around six named child dots while the object is enabled. On each enable, the
 * dots are collected and cleared, each is given a UIHover bob, and the loop restarts. Every 0.128
 * s the loop brightens the next dot and then lets it fade back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressDotsHandler : MonoBehaviour
{
    private List<GameObject> _dots = new List<GameObject>();
    private int _currentIndex;

    // Use this for initialization
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        // Dots must be collected before the coroutine starts, because spinDots indexes _dots. The
        // coroutine stops whenever the object is disabled.
        initDots();
        StartCoroutine(spinDots());
    }

    void OnDisable()
    {

    }

    void initDots()
    {
        _dots.Add(gameObject.transform.Find("Ehdi").gameObject);
        _dots.Add(gameObject.transform.Find("Matta").gameObject);
        _dots.Add(gameObject.transform.Find("Queen").gameObject);
        _dots.Add(gameObject.transform.Find("Lucy").gameObject);
        _dots.Add(gameObject.transform.Find("Ballsy").gameObject);
        _dots.Add(gameObject.transform.Find("Raffa").gameObject);

        foreach (GameObject item in _dots)
        {
            // Each dot starts invisible and any running LeanTween on it is cancelled.
            item.GetComponent<Image>().color = Color.clear;
            item.AddComponent<UIHover>();
            LeanTween.cancel(item);
        }
    }


    IEnumerator spinDots()
    {
        while(true)
        {

            RectTransform rect = _dots[_currentIndex].GetComponent<RectTransform>();
            // A dot brightens over 0.256 s and then fades over 0.128 × (Count / 2) seconds. With
            // six dots that is 0.128 × 3 = 0.384 s; the division is integer division.
            LeanTween.color(rect, Color.white, 0.256f).setOnComplete(()=> {
                LeanTween.color(rect, Color.clear, 0.128f * (_dots.Count / 2));
            });

            _currentIndex++;
            // Wraps the index so the highlight cycles 0 to 5 and back to 0.
            _currentIndex = _currentIndex % _dots.Count;

            yield return new WaitForSeconds(0.128f);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
