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
	/// nothing is blitted.
	/// </summary>
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		if (DisplacementShader == null || DisplacementMaterial == null)
		{
			return;
		}		
		Graphics.Blit(source, destination, DisplacementMaterial, 0);
	}
}
