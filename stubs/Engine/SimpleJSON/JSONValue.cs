// Stand-in for the SimpleJSON library: a leaf (string, number, true/false or null).
using System.Text;

namespace SimpleJSON
{
	internal class JSONValue : JSONNode
	{
		string _text;
		bool _quoted;

		// quoted: a JSON string; else a number or literal kept as written (text null is JSON null).
		internal JSONValue(string text, bool quoted)
		{
			_text = text;
			_quoted = quoted && text != null;
		}

		internal override string Text { get { return _text ?? ""; } }

		internal override bool IsNull { get { return _text == null; } }

		internal override void Write(StringBuilder sb)
		{
			if (_quoted) WriteString(sb, _text);
			else sb.Append(_text ?? "null");
		}
	}
}
