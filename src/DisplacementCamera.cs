/*
 * On every enable, gives the attached camera a new half-float render target and publishes it to
 * all shaders as _GlobalDisplacementsTex, so materials can sample what this camera draws. The
 * camera field is static and shared by every instance, so CRT returns the target of whichever
 * instance was enabled last, or null before any.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class DisplacementCamera : MonoBehaviour 
{
    private static Camera _camera;

    public float _downResFactor = 1f;

    private string _globalTextureName = "_GlobalDisplacementsTex";
    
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

        // The old target is detached before it is destroyed, so the camera never points at a
        // destroyed texture.
        if (_camera.targetTexture != null)
        {
            RenderTexture rt = _camera.targetTexture;
            _camera.targetTexture = null;
            DestroyImmediate(rt);
        }

        // The size is the camera's pixel size times _downResFactor, truncated: 1920x1080 at 0.5
        // gives 960x540.
        RenderTexture newRT = new RenderTexture((int)(_camera.pixelWidth * _downResFactor), (int)(_camera.pixelHeight * _downResFactor), 24);
        newRT.autoGenerateMips = false;
        newRT.antiAliasing = 1;
        newRT.format = RenderTextureFormat.ARGBHalf;
        _camera.targetTexture = newRT;
        _camera.targetTexture.filterMode = FilterMode.Bilinear;
        // Copies Camera.main's aspect so this image matches the main view's proportions.
        _camera.aspect = Camera.main.aspect;

        Shader.SetGlobalTexture(_globalTextureName, _camera.targetTexture);
    }

}
