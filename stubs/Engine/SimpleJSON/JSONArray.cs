// Stand-in for the SimpleJSON library: a JSON array.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		List<JSONNode> _items = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= _items.Count) return new JSONMissing(this, "");
				return _items[aIndex];
			}
			set
			{
				if (aIndex < 0 || aIndex >= _items.Count) Add("", value);
				else _items[aIndex] = value;
			}
		}

		public override int Count { get { return _items.Count; } }

		// The key is ignored: an array only appends.
		public override void Add(string aKey, JSONNode aItem)
		{
			if (ReferenceEquals(aItem, null)) aItem = new JSONValue(null, false);
			_items.Add(aItem);
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			int i = _items.FindIndex(n => ReferenceEquals(n, aNode));
			if (i >= 0) _items.RemoveAt(i);
			return aNode;
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < _items.Count; i++)
			{
				if (i > 0) sb.Append(',');
				_items[i].Write(sb);
			}
			sb.Append(']');
		}
	}
}
