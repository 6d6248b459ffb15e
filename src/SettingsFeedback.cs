/*
 * Shows a haptic feedback on or off icon, toggles feedback through FeedbackManager, and then
 * re-reads the saved HapticFeedback flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsFeedback : MonoBehaviour
{
    Image _feedbackImage;

    void Start()
    {
        _feedbackImage = gameObject.transform.Find("Image").GetComponent<Image>();
        updateIcon();
    }
    
    public void DoToggleFeedback()
    {
        FeedbackManager.Instance.ToggleFeedback();
        updateIcon();
    }

    void updateIcon()
    {
        // The icon reflects SaveManager.HapticFeedback as it stands after the toggle.
        if(SaveManager.Instance.HapticFeedback)
        {
            _feedbackImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_feedback_on");
        }else{
            _feedbackImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_feedback_off");
        }
    }
}
