// Stand-in for UnityEngine.UI.Text and HorizontalWrapMode: the text and its settings kept as plain
// state; nothing is laid out or drawn.
namespace UnityEngine.UI
{
	public enum HorizontalWrapMode
	{
		Wrap = 0,
		Overflow = 1
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get { return _text; } set { _text = value ?? ""; } }
		string _text = "";

		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
	}
}
