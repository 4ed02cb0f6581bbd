// Stand-in for the SimpleJSON library (old JSONNode/JSONClass/JSONData API) that the game's
// services read every server response with. Written from the callers in src/; parsing hands on
// to System.Text.Json. Semantics the callers rely on:
// - every scalar is held as a string: 5, "5" and true give Value "5" / "true";
// - a missing key (or a JSON null, or any index into a scalar) gives the "missing" node: it
//   compares == null, its Value is "", AsInt 0, Count 0, (string) null, and its own keys are
//   missing too, so chains like node["a"]["b"]["c"].Value are safe;
// - node[i] works on arrays and objects (values in insertion order); out of range is missing;
// - ToString() writes valid JSON (scalars as JSON strings) that JSON.Parse reads back;
// - text that is not JSON parses to the missing node (so "JSON.Parse(x) == null" holds).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    public abstract class JSONNode
    {
        internal static readonly JSONNode Missing = new JSONMissing();

        public virtual JSONNode this[int aIndex] { get { return Missing; } }

        /// <summary>Setting is only meaningful on an object; elsewhere it changes nothing.</summary>
        public virtual JSONNode this[string aKey] { get { return Missing; } set { } }

        public virtual string Value { get { return ""; } }

        public virtual int Count { get { return 0; } }

        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

        public int AsInt
        {
            get
            {
                int v;
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
        }

        /// <summary>Adds to an object (replacing an existing key); elsewhere it changes nothing.</summary>
        public virtual void Add(string aKey, JSONNode aItem) { }

        internal abstract void Write(StringBuilder sb);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal static bool IsNullLike(object o)
        {
            return o is null || o is JSONMissing;
        }

        public static implicit operator string(JSONNode d)
        {
            return IsNullLike(d) ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            bool an = IsNullLike(a), bn = IsNullLike(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Null text throws ArgumentNullException; text that is not valid JSON gives the missing node.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON is null) throw new ArgumentNullException(nameof(aJSON));
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(aJSON))
                    return FromElement(doc.RootElement);
            }
            catch (JsonException)
            {
                return Missing;
            }
        }

        static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject())
                        obj.Add(p.Name, FromElement(p.Value)); // a null value is dropped
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                        arr.Items.Add(FromElement(item)); // a null item stays as a missing node
                    return arr;
                case JsonValueKind.String: return new JSONData(e.GetString());
                case JsonValueKind.Number: return new JSONData(e.GetRawText());
                case JsonValueKind.True: return new JSONData("true");
                case JsonValueKind.False: return new JSONData("false");
                default: return Missing;
            }
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    /// <summary>A JSON object: keys keep their insertion order.</summary>
    public class JSONClass : JSONNode
    {
        readonly List<string> keys = new List<string>();
        readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < keys.Count ? values[keys[aIndex]] : Missing; }
        }

        /// <summary>Setting null (or a missing node) removes the key.</summary>
        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode n;
                return aKey != null && values.TryGetValue(aKey, out n) ? n : Missing;
            }
            set { Add(aKey, value); }
        }

        public override int Count { get { return keys.Count; } }

        public override IEnumerable<JSONNode> Childs
        {
            get { foreach (string k in keys.ToArray()) yield return values[k]; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey is null) throw new ArgumentNullException(nameof(aKey));
            if (IsNullLike(aItem))
            {
                if (values.Remove(aKey)) keys.Remove(aKey);
                return;
            }
            if (!values.ContainsKey(aKey)) keys.Add(aKey);
            values[aKey] = aItem;
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, keys[i]);
                sb.Append(':');
                values[keys[i]].Write(sb);
            }
            sb.Append('}');
        }
    }

    /// <summary>A scalar, always held as its string form.</summary>
    public class JSONData : JSONNode
    {
        readonly string value;

        public JSONData(string aData) { value = aData ?? ""; }

        public JSONData(int aData) { value = aData.ToString(CultureInfo.InvariantCulture); }

        public override string Value { get { return value; } }

        internal override void Write(StringBuilder sb) { WriteString(sb, value); }
    }

    /// <summary>A JSON array (only made by the parser).</summary>
    internal sealed class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> Items = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < Items.Count ? Items[aIndex] : Missing; }
        }

        public override int Count { get { return Items.Count; } }

        public override IEnumerable<JSONNode> Childs
        {
            get { foreach (JSONNode n in Items.ToArray()) yield return n; }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < Items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                Items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    /// <summary>The node for a missing key, a JSON null, or text that is not JSON.</summary>
    internal sealed class JSONMissing : JSONNode
    {
        internal override void Write(StringBuilder sb) { sb.Append("null"); }
    }
}
