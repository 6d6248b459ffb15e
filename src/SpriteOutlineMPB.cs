/*
 * Sets _OutlineColor through a MaterialPropertyBlock on every child renderer, inactive ones too,
 * whose shader name contains "Master". It runs at Start and on each inspector change.
 */
using UnityEngine;

/// <summary>
/// Apply outline colors to sprites dynamically (instead of just to preview)
/// </summary>
[ExecuteInEditMode]
public class SpriteOutlineMPB : MonoBehaviour 
{
	public Color OutlineColor = new Color(0, 0, 0, 1);
	
	private MaterialPropertyBlock _mpb;
	
	void Start()
	{
		_mpb = new MaterialPropertyBlock();
		applyOutlineColor();
	}
	
	void OnValidate()
	{
		// The block is reused across edits and created here only when OnValidate comes before
		// Start.
		if (_mpb == null)
		{
			_mpb = new MaterialPropertyBlock();
		}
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
				// Reading the renderer's block first keeps its other properties and clears values
				// left from the previous renderer.
				renderer.GetPropertyBlock(_mpb);
				_mpb.SetColor("_OutlineColor", OutlineColor);
				renderer.SetPropertyBlock(_mpb);
			}
		}
	}
}
