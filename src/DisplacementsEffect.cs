using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof (Camera))]
public class DisplacementsEffect : MonoBehaviour 
{
	public Shader DisplacementShader;
	public Material DisplacementMaterial;
	
	private int rtW, rtH;

	/// <summary>
	/// Blits the frame through pass 0 of DisplacementMaterial; with no shader or material set,
	/// the frame is passed on unchanged.
	/// </summary>
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		if (DisplacementShader == null || DisplacementMaterial == null)
		{
			Graphics.Blit(source, destination);
			return;
		}		
		Graphics.Blit(source, destination, DisplacementMaterial, 0);
	}
}
