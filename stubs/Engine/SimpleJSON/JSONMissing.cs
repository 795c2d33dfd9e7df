// Stand-in for the SimpleJSON library: what a missing key or index reads as (== null, empty text); writing to it adds it to its parent.
using System.Text;

namespace SimpleJSON
{
	internal class JSONMissing : JSONNode
	{
		JSONNode _parent;
		string _key;
		JSONNode _made;

		internal JSONMissing(JSONNode parent, string key)
		{
			_parent = parent;
			_key = key;
		}

		internal override bool IsNull { get { return true; } }

		public override JSONNode this[string aKey]
		{
			get { return new JSONMissing(this, aKey); }
			set { Add(aKey, value); }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (ReferenceEquals(_made, null))
			{
				_made = string.IsNullOrEmpty(aKey) ? (JSONNode)new JSONArray() : new JSONClass();
				_parent.Add(_key, _made);
			}
			_made.Add(aKey, aItem);
		}

		internal override void Write(StringBuilder sb) { }
	}
}
