using UnityEngine;

public class ReplaceTileset : MonoBehaviour {

	// Use this for initialization
	void Start () {
        SpriteRenderer sr = this.gameObject.GetComponent<SpriteRenderer>();
        // Keeps the current sprite name and swaps in the same-named sprite from the stage atlas,
        // e.g. TileSet 2 gives "Atlases/Stage2Tiles".
        var targetStr = sr.sprite.name;
        string targetAtlas = "Atlases/Stage" + GameManager.Instance.TileSet + "Tiles";
        Debug.Log(targetStr + " " + targetAtlas);
        sr.sprite = GOMacros.loadSpritefromAtlas(this, targetAtlas, targetStr);
	}

	// Update is called once per frame
	void Update () {
		
	}
}
