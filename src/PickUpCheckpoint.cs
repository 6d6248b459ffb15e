/*
 * Checkpoint that reacts the first time a player reaches it. It stores its position as the
 * GameManager's last checkpoint, doubles in size and plays a sound. After that, FixedUpdate stops
 * running the base check, so it triggers only once. Start also spawns a localized floating label
 * 1.33 units below it.
 */
using UnityEngine;

public class PickUpCheckpoint : PickUpBase
{
    private bool _willUpdate;

    private GameObject _alienText;

	// Use this for initialization
	void Start ()
    {
        _willUpdate = true;

        _alienText = Instantiate(AssetManager.Instance.Load("UI/InGame/FloatingText"), transform.position + new Vector3(0, -1.33f, 0), Quaternion.identity) as GameObject;
        _alienText.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt("game_checkpoint"), -1.0f);
        _alienText.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
    }

    /// <summary>
    /// The new keyword hides the base FixedUpdate, so Unity calls this version, which runs the base
    /// check only while _willUpdate is set.
    /// </summary>
    new void FixedUpdate()
    {
        if (_willUpdate)
        {
            base.FixedUpdate();
        }
    }

    protected override void doPickup(GameObject go)
    {
        _willUpdate = false;
        GameManager.Instance.LastCheckpoint = this.gameObject.transform.position;
        gameObject.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
        AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/powerup"), 1.0f);
    }
}
