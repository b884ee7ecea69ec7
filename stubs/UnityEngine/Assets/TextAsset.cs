// Stand-in for UnityEngine.TextAsset (Unity engine): a text file's text and bytes.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;

		public TextAsset() { m_bytes = new byte[0]; }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }

		/// <summary>The text without a UTF-8 byte order mark.</summary>
		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(m_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public override string ToString() { return text; }
	}
}
