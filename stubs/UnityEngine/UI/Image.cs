// Stand-in for UnityEngine.UI.Image: sprite, type and fill kept as plain state; SetNativeSize sizes
// the rect to the sprite's pixel rect.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
		float _fillAmount = 1f;

		public override void SetNativeSize()
		{
			if (sprite != null)
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}
}
