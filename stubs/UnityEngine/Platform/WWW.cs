// Stand-in for UnityEngine.WWW (Unity engine's legacy web request): URL escaping as Unity does (UTF-8,
// '%XX' escapes, space as '+').
using System.Text;

namespace UnityEngine
{
	public sealed class WWW
	{
		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s == "") return "";
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if (c == ' ') sb.Append('+');
				else if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '!' || c == '*' || c == '\'' || c == '(' || c == ')')
					sb.Append(c);
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
