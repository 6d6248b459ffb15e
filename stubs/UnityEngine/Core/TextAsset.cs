// Stand-in for UnityEngine.TextAsset: a text file from Resources.
using System.Text;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		readonly string content;
		readonly byte[] data;

		public TextAsset() : this("") { }

		public TextAsset(string text)
		{
			content = text;
			data = Encoding.UTF8.GetBytes(text);
		}

		internal TextAsset(byte[] bytes)
		{
			data = bytes;
			content = Encoding.UTF8.GetString(bytes);
			if (content.Length > 0 && content[0] == '\uFEFF') content = content.Substring(1);
		}

		public string text { get { return content; } }

		public byte[] bytes { get { return data; } }

		public override string ToString() { return content; }
	}
}
