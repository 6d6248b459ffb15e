/*
 * Gives an object hit points that drop by one per OnHit, each hit replacing any running
 * FillSpriteColor tint with a fresh one. When health reaches exactly zero, a disintegration effect
 * loaded in Awake is spawned as a child at the object's origin and the object is destroyed 0.8
 * seconds later.
 */
using UnityEngine;

public class DestructibleLife : MonoBehaviour
{
	public int Health = 5;

	private Object _disintegrateAnim;

	private void Awake()
	{
		_disintegrateAnim = AssetManager.Instance.Load("Particles/disintegrate/Disintegrate");
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnHit()
	{
		Health--;
		if (gameObject.GetComponent<FillSpriteColor>() != null)
		{
			Object.Destroy(gameObject.GetComponent<FillSpriteColor>());
		}
		gameObject.AddComponent<FillSpriteColor>().Init(new Color(1f, 0.33f, 0f, 0.15f), 0.33f);
		// Equality means the effect spawns once, on the hit that lands exactly on zero.
		if (Health == 0)
		{
			GameObject disintegrate = (GameObject)Object.Instantiate(_disintegrateAnim);
			disintegrate.transform.SetParent(base.gameObject.transform);
			disintegrate.transform.localPosition = Vector3.zero;
			Object.Destroy(base.gameObject, 0.8f);
		}
	}
}
