/*
 * Image effect that blurs the glow camera's target and mixes it into the frame.
 * ObjectGlowCamera.CRT is copied into a smaller buffer and run through material passes 1 and 2,
 * Iterations times. The result is bound as _Bloom while pass 0 draws the source to the
 * destination. With no shader or material, the frame passes through unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class ObjectGlowsEffect : MonoBehaviour {

    public Shader OGShader;
    public Material OGMaterial;

    public int DownSampling = 1;
    public int Iterations = 1;
    public float BlurSize = 1.0f;

    private int rtW, rtH;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (OGShader == null || OGMaterial == null)
        {
            Graphics.Blit(source, destination);
            return;
        }

        // DownSampling must be at least 1: a 1920x1080 source with DownSampling 2 gives 960x540
        // buffers.
        rtW = source.width / DownSampling;
        rtH = source.height / DownSampling;
        OGMaterial.SetFloat("_BlurSize", BlurSize);
        
        RenderTexture tmp = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
        Graphics.Blit(ObjectGlowCamera.CRT(), tmp);

        // Each blit's input is released as soon as it has been read, so at most two temporaries
        // are held at once. With Iterations 0, pass 0 gets the unblurred, downsized copy.
        for (int i = 0; i < Iterations; i++)
        {
            RenderTexture tmp2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
            tmp2.filterMode = FilterMode.Bilinear;
            Graphics.Blit(tmp, tmp2, OGMaterial, 1);
            RenderTexture.ReleaseTemporary(tmp);

            tmp = tmp2;
            tmp2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
            tmp2.filterMode = FilterMode.Bilinear;
            Graphics.Blit(tmp, tmp2, OGMaterial, 2);
            RenderTexture.ReleaseTemporary(tmp);

            tmp = tmp2;
        }

        OGMaterial.SetTexture("_Bloom", tmp);
        Graphics.Blit(source, destination, OGMaterial, 0);

        // The final temporary is released only after pass 0 has used it as _Bloom.
        RenderTexture.ReleaseTemporary(tmp);
    }
}
