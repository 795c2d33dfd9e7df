// Stand-in for the SimpleJSON library: a JSON object, keys kept in the order they were added.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONClass : JSONNode
	{
		// An entry added without a key (Add(item)) has the key "" and never replaces another.
		List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();

		int IndexOf(string aKey)
		{
			if (string.IsNullOrEmpty(aKey)) return -1;
			for (int i = _items.Count - 1; i >= 0; i--)
			{
				if (_items[i].Key == aKey) return i;
			}
			return -1;
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				int i = IndexOf(aKey);
				return i < 0 ? new JSONMissing(this, aKey) : _items[i].Value;
			}
			set { Add(aKey, value); }
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= _items.Count) return new JSONMissing(this, "");
				return _items[aIndex].Value;
			}
			set
			{
				if (aIndex < 0 || aIndex >= _items.Count) Add("", value);
				else _items[aIndex] = new KeyValuePair<string, JSONNode>(_items[aIndex].Key, value);
			}
		}

		public override int Count { get { return _items.Count; } }

		public override IEnumerable<string> Keys
		{
			get
			{
				List<string> keys = new List<string>();
				foreach (KeyValuePair<string, JSONNode> item in _items) keys.Add(item.Key);
				return keys;
			}
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null) aKey = "";
			if (ReferenceEquals(aItem, null)) aItem = new JSONValue(null, false);
			int i = IndexOf(aKey);
			if (i < 0) _items.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
			else _items[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				if (ReferenceEquals(_items[i].Value, aNode))
				{
					_items.RemoveAt(i);
					break;
				}
			}
			return aNode;
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < _items.Count; i++)
			{
				if (i > 0) sb.Append(',');
				WriteString(sb, _items[i].Key);
				sb.Append(':');
				_items[i].Value.Write(sb);
			}
			sb.Append('}');
		}
	}
}
