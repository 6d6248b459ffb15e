/*
 * Shows a TextMesh label that floats up and then fades away. Start makes it fully transparent, and
 * Initialize parents it, sets its text and duration, fades it in and eases it up 2 units. Update
 * accumulates time and, once Duration is reached, drops the label 1 unit, fades it out and
 * destroys it. A Duration of -1 means no timer is pending, so a label that never gets a duration
 * stays up.
 */
using UnityEngine;

public class FloatingTextScript : MonoBehaviour
{
    private float _currentTime = 0.0f;
    public float Duration = -1.0f;

    void Awake() {
    }

    public void Initialize(GameObject newParent, string newText, float dur) {
        // if object is destroyed while loading
        if (gameObject == null) {
            return;
        }

        gameObject.transform.parent = newParent.transform;
        gameObject.transform.localPosition = gameObject.transform.localPosition;
        gameObject.GetComponent<TextMesh>().text = newText;
        this.Duration = dur;

        LeanTween.alpha(gameObject, 1f, 0.4f);
        LeanTween.moveLocal(gameObject, gameObject.transform.localPosition + new Vector3(0f, 2f, 0f), 0.5f).setEase(LeanTweenType.easeOutBack);
    }

    // Start is called before the first frame update
    void Start()
    {
        GOMacros.SetColor(this.gameObject, 255, 255, 255, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if (Duration != -1.0f) {
            _currentTime += Time.deltaTime;
            if (_currentTime >= Duration) {
                // Resetting to the sentinel before ending makes the exit animation run only once.
                Duration = -1.0f;
                endAnimation();
            }
        }
    }
    
    private void endAnimation() {
        LeanTween.move(gameObject, gameObject.transform.position + new Vector3(0, -1, 0), 0.4f);
        LeanTween.alpha(gameObject, 0.0f, 0.4f);
        // The 0.5 s delay outlasts the 0.4 s tweens, so they finish before the object goes away.
        Destroy(this.gameObject, 0.5f);
    }
}
