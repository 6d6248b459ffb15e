/*
 * Prepares the attached camera for object glows on every enable. It can set a replacement shader,
 * gives the camera a new half-float target sized by _downResFactor, and publishes that target
 * globally as _GlobalObjectGlowsTex. ObjectGlowsEffect reads the same target through CRT. Because
 * the camera field is static, CRT returns the target of the most recently enabled instance, or
 * null before any.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ObjectGlowCamera : MonoBehaviour 
{
    private static Camera _camera;

    public Shader GlowReplacement;

    public float _downResFactor = 1f;

    private string _globalTextureName = "_GlobalObjectGlowsTex";

    void OnEnable()
    {
        GenerateRT();
    }

    //solução provisória, mudar entre os niveis nao é algo bom para ter na versão final, até todos entrarem em consenso.
    public static RenderTexture CRT()
    {
        if(_camera != null)
        {
            return _camera.targetTexture;
        }
        return null;
    }

    private void GenerateRT()
    {
        _camera = gameObject.GetComponent<Camera>();

        //setting the replacement shader
        if(GlowReplacement != null)
        {
            // With an empty tag, every object this camera draws uses GlowReplacement instead of
            // its own shader; with no shader set, objects keep their own.
            _camera.SetReplacementShader(GlowReplacement, "");
        }

        // The previous target is detached and destroyed before a new one is made, so re-enabling
        // does not leave the old texture in place.
        if (_camera.targetTexture != null)
        {
            RenderTexture rt = _camera.targetTexture;
            _camera.targetTexture = null;
            DestroyImmediate(rt);
        }

        // The size is the pixel size times _downResFactor, truncated: 1280x720 at 0.5 gives
        // 640x360.
        RenderTexture newRT = new RenderTexture((int)(_camera.pixelWidth * _downResFactor), (int)(_camera.pixelHeight * _downResFactor), 24);
        newRT.autoGenerateMips = false;
        newRT.antiAliasing = 1;
        newRT.format = RenderTextureFormat.ARGBHalf;
        _camera.targetTexture = newRT;
        _camera.targetTexture.filterMode = FilterMode.Bilinear;
        _camera.aspect = Camera.main.aspect;

        Shader.SetGlobalTexture(_globalTextureName, _camera.targetTexture);
    }
}
