/*
 * Fills a renderer with a color that fades out over a duration, then removes itself. Init loads a
 * fill material, and if the current material has no _Tint property it swaps the fill material in
 * and saves the old one for reset. Update writes the fading color into _Tint through a property
 * block.
 */
using UnityEngine;

public class FillSpriteColor : MonoBehaviour {
    Color _color = new Color(1, 0f, 0f, 1f);
    float _duration;
    float _progress;
    float _current;
    Renderer _renderer;

    Material _oldMat;
    Material _fillMat;
    MaterialPropertyBlock _mpb;

    bool _started;

    // Use this for initialization
    void Start () {
    }

    public void Init(Color col, float duration) {
        _fillMat = AssetManager.Instance.LoadMaterial("Sprites/Sprites-Master"); // hard coded.. watch out

        _color = col;
        _duration = duration;
        _renderer = gameObject.GetComponent<Renderer> ();
        _started = true;

        _oldMat = null;
        if (!_renderer.material.HasProperty("_Tint"))
        {
            _oldMat = _renderer.material;
            _renderer.material = _fillMat;
        }

        _mpb = new MaterialPropertyBlock();
    }

    void reset()
    {
        if(_oldMat != null) {
            _renderer.material = _oldMat;
        }
    }

    // Update is called once per frame
    void Update () {
        // Until Init runs, _duration is 0 and _started is false, so nothing happens. The color is
        // multiplied by progress every frame, so the fade compounds: factors 0.9 then 0.8 leave
        // 0.72.
        if (_current < _duration) {
            _current += Time.deltaTime;
            _progress = 1.0f - (_current / _duration);
            _color.r *= _progress;
            _color.g *= _progress;
            _color.b *= _progress;
            _color.a *= _progress;
            
            _renderer.GetPropertyBlock(_mpb);
            if(_mpb == null) {
                _mpb = new MaterialPropertyBlock();
            }
            _mpb.SetColor("_Tint", _color);
            _renderer.SetPropertyBlock(_mpb);
        }

        // reset puts back the saved material only if Init swapped it.
        if (_started && _current >= _duration) {
            reset();
            Destroy (this);
        }
    }
}
