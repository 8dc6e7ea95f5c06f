// Stand-in for the SimpleJSON library, written from its callers: a forgiving parser (a missing comma
// between entries is read past) and nodes that never throw on a missing key or index.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        /// <summary>The text of a string or number; null for a missing node.</summary>
        public virtual string Value { get { return null; } }
        public virtual int Count { get { return 0; } }
        /// <summary>
        /// Only getters: the library's indexers also set values and add entries, which this stub
        /// cannot do.
        /// </summary>
        public virtual JSONNode this[string key] { get { return new JSONNode(); } }
        public virtual JSONNode this[int index] { get { return new JSONNode(); } }

        public int AsInt
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }

        public float AsFloat
        {
            get
            {
                float f;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
            }
        }

        public bool AsBool
        {
            get
            {
                bool b;
                // A value that is neither true nor false counts as true when it is not empty,
                // except "0", which gives false here; the library reads "0" as true.
                return bool.TryParse(Value, out b) ? b : !string.IsNullOrEmpty(Value) && Value != "0";
            }
        }

        public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }
        public static implicit operator int(JSONNode node) { return node == null ? 0 : node.AsInt; }

        public override string ToString() { return ""; }

        protected static string Quote(string s)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }
    }

    public class JSONData : JSONNode
    {
        readonly string value;
        readonly bool quoted;
        public JSONData(string value, bool quoted) { this.value = value; this.quoted = quoted; }
        public override string Value { get { return value; } }
        public override string ToString() { return quoted ? Quote(value) : value; }
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> items = new List<JSONNode>();
        public override int Count { get { return items.Count; } }
        public override JSONNode this[int index] { get { return index >= 0 && index < items.Count ? items[index] : new JSONNode(); } }
        public override string ToString() { return "[" + string.Join(",", items.Select(i => i.ToString())) + "]"; }
    }

    public class JSONClass : JSONNode
    {
        internal readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();
        public override int Count { get { return items.Count; } }
        /// <summary>
        /// With a repeated key, the first parsed entry wins here, whereas the library keeps the
        /// last one it read.
        /// </summary>
        public override JSONNode this[string key] { get { return items.Where(p => p.Key == key).Select(p => p.Value).FirstOrDefault() ?? new JSONNode(); } }
        public override JSONNode this[int index] { get { return index >= 0 && index < items.Count ? items[index].Value : new JSONNode(); } }
        public override string ToString() { return "{" + string.Join(",", items.Select(p => Quote(p.Key) + ":" + p.Value)) + "}"; }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            int at = 0;
            return text == null ? new JSONNode() : Read(text, ref at);
        }

        static void Skip(string s, ref int at)
        {
            while (at < s.Length && (char.IsWhiteSpace(s[at]) || s[at] == ',' || s[at] == ':')) at++;
        }

        static JSONNode Read(string s, ref int at)
        {
            Skip(s, ref at);
            if (at >= s.Length) return new JSONNode();
            char c = s[at];
            if (c == '{')
            {
                JSONClass obj = new JSONClass();
                at++;
                for (Skip(s, ref at); at < s.Length && s[at] != '}' && s[at] != ']'; Skip(s, ref at))
                {
                    string key = Read(s, ref at).Value ?? "";
                    obj.items.Add(new KeyValuePair<string, JSONNode>(key, Read(s, ref at)));
                }
                at++;
                return obj;
            }
            if (c == '[')
            {
                JSONArray array = new JSONArray();
                at++;
                for (Skip(s, ref at); at < s.Length && s[at] != ']' && s[at] != '}'; Skip(s, ref at)) array.items.Add(Read(s, ref at));
                at++;
                return array;
            }
            if (c == '"')
            {
                StringBuilder sb = new StringBuilder();
                for (at++; at < s.Length && s[at] != '"'; at++)
                {
                    if (s[at] != '\\' || at + 1 >= s.Length) { sb.Append(s[at]); continue; }
                    char e = s[++at];
                    if (e == 'u' && at + 4 < s.Length) { sb.Append((char)int.Parse(s.Substring(at + 1, 4), NumberStyles.HexNumber)); at += 4; }
                    else sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'b' ? '\b' : e == 'f' ? '\f' : e);
                }
                at++;
                return new JSONData(sb.ToString(), true);
            }
            int start = at;
            while (at < s.Length && ",:]} \t\r\n".IndexOf(s[at]) < 0) at++;
            string token = s.Substring(start, at - start);
            return token == "null" ? new JSONNode() : new JSONData(token, false);
        }
    }
}
