using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The job "glowing objects": a level camera's ObjectGlowsEffect blurs what its glow camera
/// (ObjectGlowCamera) drew and hands it to its material as _Bloom, in OnRenderImage each frame.
/// </summary>
public class CameraGlowTests
{
	[Fact]
	public void GlowEffectBlursTheGlowCamerasTextureIntoItsMaterial()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "glow-" + Guid.NewGuid().ToString("N")));
		EngineLoop.Reset();
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		ObjectGlowsEffect glow = camera.AddComponent<ObjectGlowsEffect>();
		glow.OGShader = new Shader();
		glow.OGMaterial = new Material(glow.OGShader);
		glow.DownSampling = 2;
		glow.BlurSize = 1.5f;
		GameObject glowCamera = new GameObject("Glow Camera");
		glowCamera.transform.SetParent(camera.transform);
		glowCamera.AddComponent<Camera>();
		// The glow camera draws into a texture of its own, published for the shaders.
		glowCamera.AddComponent<ObjectGlowCamera>();
		Assert.Same(glowCamera.GetComponent<Camera>().targetTexture, Shader.GetGlobalTexture("_GlobalObjectGlowsTex"));

		// One frame: the 1280 x 720 frame is combined with a blur at half its size.
		EngineLoop.Step(1f / 60f);
		Assert.Equal(1.5f, glow.OGMaterial.GetFloat("_BlurSize"));
		Texture bloom = glow.OGMaterial.GetTexture("_Bloom");
		Assert.Equal((640, 360), (bloom.width, bloom.height));
	}
}
