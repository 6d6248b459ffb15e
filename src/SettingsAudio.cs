/*
 * Shows an audio on or off icon, flips sound through AudioManager, and then re-reads the saved
 * audio setting for the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsAudio : MonoBehaviour
{
    Image _audioImage;

    void Start()
    {
        _audioImage = gameObject.transform.Find("Image").GetComponent<Image>();
        updateAudioIcon();
    }
    
    public void DoToggleSound()
    {
        // After the toggle, the icon follows the saved setting rather than a local flag.
        AudioManager.Instance.ToggleSound();
        updateAudioIcon();
    }

    void updateAudioIcon()
    {
        if(SaveManager.Instance.GetAudioOn())
        {
            _audioImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_audio_on");
        }else{
            _audioImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/img_audio_off");
        }
    }
}
