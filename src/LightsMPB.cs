/*
 * Sends tint, contrast, color and intensity factors to this object's renderer through a
 * MaterialPropertyBlock, also in edit mode. At Start, the intensity gets a random offset that is
 * applied once per object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightsMPB : MonoBehaviour {

    public Color Tint = Color.white;
    public float ContrastFactor = 1f;
    public float ColorFactor = 0.5f;
    public float IntensityFactor = 0.5f;
    public float IntensityRandom = 0.1f;
    
    private Renderer _renderer;
    private MaterialPropertyBlock _mpb;

    void Awake()
    {
        _renderer = gameObject.GetComponent<Renderer>();
        _mpb = new MaterialPropertyBlock();
        updateMPB();
    }

    void Start()
    {
        // With IntensityFactor 0.5 and IntensityRandom 0.1, the value ends up anywhere from 0.4 to
        // 0.6.
        IntensityFactor += Random.Range(-IntensityRandom, IntensityRandom);
        updateMPB();
    }

    void Update()
    {

    }

    void OnValidate()
    {
        updateMPB();
    }

    /// <summary>
    /// The renderer's own block is read before writing, so its other properties survive, and
    /// missing fields are created if OnValidate runs first.
    /// </summary>
    private void updateMPB()
    {
        if (_mpb == null)
        {
            _mpb = new MaterialPropertyBlock();
        }
        if (_renderer == null)
        {
            _renderer = gameObject.GetComponent<Renderer>();
        }
        _renderer.GetPropertyBlock(_mpb);
        _mpb.SetColor("_Color", Tint);
        _mpb.SetFloat("_ContrastFactor", ContrastFactor);
        _mpb.SetFloat("_ColorFactor", ColorFactor);
        _mpb.SetFloat("_IntensityFactor", IntensityFactor);
        _renderer.SetPropertyBlock(_mpb);
    }
}
