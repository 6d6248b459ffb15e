/*
 * Stage exit that becomes ready once a player who accepts input comes within 5 units while the
 * exit is visible. In CHECKPOINT mode it also requires that no Enemy-tagged objects remain. On
 * becoming ready, it records the player, attaches a tinted light flare and shows a localized ready
 * text. doExit then ends the stage once: it reorders the sprite, zooms the main camera onto the
 * Text child and tells GameEventManager which player is exiting.
 */
using UnityEngine;

public class PickUpExit : PickUpBase
{
    private bool _didPickup;

    private bool _gameEnded;

    private Renderer _renderer;

    // Use this for initialization
    void Start ()
    {
        _didPickup = false;
        _gameEnded = false;
        _renderer = gameObject.GetComponent<Renderer>();
	}

    new void FixedUpdate()
    {
        // This version replaces the base check with its own 5-unit radius and enemy condition, and
        // never calls the base FixedUpdate.
        if (_renderer.isVisible)
        {
            if (!_didPickup)
            {
                // The enemy search runs on every visible step until the exit becomes ready.
                GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
                Collider2D cc = Physics2D.OverlapCircle(gameObject.transform.position, 5.0f, 1 << LayerMask.NameToLayer("Players"));

                if ((GameManager.Instance.Mode != GameMode.CHECKPOINT || enemies.Length == 0) && cc != null && cc.gameObject.GetComponent<CharControl>() != null && cc.gameObject.GetComponent<CharControl>().ReceivePlayerInput)
                {
                    _didPickup = true;
                    _owner = cc.gameObject;
                    GameObject lightFlare = (GameObject)Instantiate(AssetManager.Instance.Load("LightFlare"));
                    lightFlare.transform.SetParent(gameObject.transform);
                    GOMacros.SetScale(lightFlare, 2.0f, 2.0f, 1.0f);
                    GOMacros.SetColor(lightFlare, 0, 181, 138, 255);
                    lightFlare.transform.localPosition = new Vector3(0.0f, -2.0f, 0.0f);
                    gameObject.GetComponentInChildren<TextMesh>().text = LocalizableText.getLocalTextAt("exit_ready");
                }
            }
        }
    }

    public bool doExit()
    {
        // Returns false before the exit is ready and after the first successful exit, so a caller
        // can tell whether this call started the exit.
        if (!_didPickup || _gameEnded)
        {
            return (false);
        }

        _gameEnded = true;
        gameObject.GetComponent<Renderer>().sortingLayerName = "Characters";
        gameObject.GetComponent<Renderer>().sortingOrder = -2;
        GameObject cameraObject = GameObject.FindGameObjectWithTag("MainCamera");
        cameraObject.GetComponent<CameraTarget>().ZoomCamera(4.0f, 0.33f, gameObject.transform.Find("Text").gameObject);
        GameEventManager.Instance.ExitStage(_owner);
        return (true);
    }
}
