/*
 * Decorates a UI element with optional child images created in Awake: a tiled hexagon pattern that
 * fills the element, and a coloured glow. Both children ignore raycasts, so clicks still reach the
 * element underneath. The inspector flags choose which children are built and which glow colour is
 * used.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHexPattern : MonoBehaviour
{
    public bool Hexes = true;
    public bool GreenGlow = true;
    public bool RedGlow;
    public bool YellowGlow;

    private GameObject _hexes;
    private GameObject _glow;

    // Use this for initialization
    void Awake()
    {
        // Building in Awake means the children exist before any Start method runs.
        if (Hexes) { drawHex(); }
        // Any one of the three glow flags builds the glow. GreenGlow defaults to true, so a red or
        // yellow glow needs GreenGlow cleared.
        if (GreenGlow || RedGlow || YellowGlow) { drawGlow(); }
    }

    // Use this for initialization
    void Start()
    {
    }

    void drawHex()
    {
        _hexes = new GameObject();
        _hexes.transform.SetParent(gameObject.transform);
        // Adding an Image also adds a RectTransform to the new object, so the RectTransform
        // lookups below must come after this line.
        _hexes.AddComponent<Image>();
        _hexes.name = "Hexes";
        _hexes.GetComponent<RectTransform>().localPosition = Vector3.zero;
        _hexes.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GOMacros.SetScale(_hexes, 1, 1, 1);
        // Anchors 0 to 1 with sizeDelta 0 make the pattern stretch to exactly fill the parent.
        _hexes.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
        _hexes.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
        _hexes.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        Image hexImage = _hexes.GetComponent<Image>();
        hexImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/asset_hexagon_pattern");
        hexImage.material = AssetManager.Instance.LoadMaterial("Particles/buttonHexes");
        // Tiled mode repeats the sprite across the area rather than stretching it.
        hexImage.type = Image.Type.Tiled;
        hexImage.raycastTarget = false;
    }

    void drawGlow()
    {
        _glow = new GameObject();
        _glow.transform.SetParent(gameObject.transform);
        _glow.AddComponent<Image>();
        _glow.name = "Glow";
        _glow.GetComponent<RectTransform>().localPosition = Vector3.zero;
        // The glow sits 15 units above centre. With stretched anchors, sizeDelta (66, 5) makes it
        // 66 wider and 5 taller than the parent.
        _glow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 15);
        GOMacros.SetScale(_glow, 1, 1, 1);
        _glow.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
        _glow.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
        _glow.GetComponent<RectTransform>().sizeDelta = new Vector2(66, 5);
        Image glowImage = _glow.GetComponent<Image>();
        // The sprite comes from Resources.Load directly, while the material goes through
        // AssetManager.
        glowImage.sprite = Resources.Load<Sprite>("Particles/GalakZ/glow");
        glowImage.material = AssetManager.Instance.LoadMaterial("Particles/GalakZ/glow");
        // Green is checked first, then red, then yellow; each glow colour is at half alpha.
        if (GreenGlow)
        {
            glowImage.color = new Color(0, 181.05f / 255.0f, 137.7f / 255.0f, 0.5f);
        }
        else if(RedGlow)
        {
            glowImage.color = new Color(181.05f / 255.0f, 0, 0, 0.5f);
        }
        else if(YellowGlow)
        {
            glowImage.color = new Color(255.0f / 255.0f,153/255.0f, 0, 0.5f);
        }
        glowImage.raycastTarget = false;
    }
}
