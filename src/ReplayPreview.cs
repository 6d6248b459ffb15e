/*
 * Stops the current recording and starts its preview; the button deactivates itself in Awake and
 * again on any frame it is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplayPreview : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void DoPreview()
    {
        ReplayManager.Instance.StopRecording();
        ReplayManager.Instance.Preview();
    }

    void Update()
    {
        gameObject.SetActive(false);
    }
}
