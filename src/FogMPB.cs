/*
 * Pushes the inspector's fog settings into a MaterialPropertyBlock on this object's renderer:
 * tint, contrast, color and intensity factors, two particle textures and the scroll speeds. Each
 * object can then differ without needing its own material. It runs in edit mode, and both Awake
 * and OnValidate call updateMPB, so inspector edits show at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FogMPB : MonoBehaviour {

    public Color Tint = Color.white;
    public float ContrastFactor = 1f;
    public float ColorFactor = 0.5f;
    public float IntensityFactor = 0.5f;
    public float ParticleFactor = 1f;
    public float ParticleHSpeed = 0.25f;
    public float ParticleVSpeed = 0.25f;
    public Texture2D ParticleText1;
    public Texture2D ParticleText2;

    private Renderer _renderer;
    private MaterialPropertyBlock _mpb;

    void Awake()
    {
        _renderer = gameObject.GetComponent<Renderer>();
        _mpb = new MaterialPropertyBlock();
        updateMPB();
    }

	void Start () 
    {
	
	}
	
	void Update () 
    {
	    
	}

    void OnValidate()
    {
        updateMPB();
    }

    /// <summary>
    /// The null checks cover OnValidate arriving before Awake has filled the fields.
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
        // The renderer's current block is read first, so properties set on it from elsewhere are
        // kept.
        _renderer.GetPropertyBlock(_mpb);
        _mpb.SetColor("_Color", Tint);
        _mpb.SetFloat("_ContrastFactor", ContrastFactor);
        _mpb.SetFloat("_ColorFactor", ColorFactor);
        _mpb.SetFloat("_IntensityFactor", IntensityFactor);

        // A texture is written only when one is assigned, so an empty slot leaves what the block
        // or material already holds.
        if (ParticleText1 != null)
        {
            _mpb.SetTexture("_Particles", ParticleText1);
        }
        if (ParticleText2 != null)
        {
            _mpb.SetTexture("_Particles2", ParticleText2);
        }
        _mpb.SetFloat("_ParticleFactor", ParticleFactor);
        _mpb.SetFloat("_ParticleHSpeed", ParticleHSpeed);
        _mpb.SetFloat("_ParticleVSpeed", ParticleVSpeed);

        _renderer.SetPropertyBlock(_mpb);
    }
}
