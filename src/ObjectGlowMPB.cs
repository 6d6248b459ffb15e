/*
 * Writes glow color, threshold and intensity into a MaterialPropertyBlock on every child renderer,
 * inactive ones included, whose shared material's shader name contains "Master". Other renderers
 * are left alone. It applies at Start and again on each inspector change, also in edit mode.
 */
using UnityEngine;

/// <summary>
/// Apply outline colors and effect to sprites dynamically (instead of just to preview)
/// </summary>
[ExecuteInEditMode]
public class ObjectGlowMPB : MonoBehaviour {

    public float Threshold = 0.2f;
    public float Intensity = 1.0f;
    public Color GlowColor = new Color(0, 0, 0, 1);

    private MaterialPropertyBlock _mpb;

    void Start()
    {
        _mpb = new MaterialPropertyBlock();
        applyOutlineColor();
    }

    void OnValidate()
    {
        _mpb = new MaterialPropertyBlock();
        applyOutlineColor();
    }
    
    void Update()
    {

    }

    private void applyOutlineColor()
    {
        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
        {
            if (renderer.sharedMaterial.shader.name.Contains("Master"))
            {
                // Loading each renderer's own block first keeps its other properties and stops
                // values carrying over from the previous renderer in the loop.
                renderer.GetPropertyBlock(_mpb);
                _mpb.SetColor("_GlowColor", GlowColor);
                _mpb.SetFloat("_Threshold", Threshold);
                _mpb.SetFloat("_Intensity", Intensity);
                renderer.SetPropertyBlock(_mpb);
            }
        }
    }
}
