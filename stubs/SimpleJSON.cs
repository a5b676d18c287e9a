// Stands in for SimpleJSON (the small JSON library the project imports): a small working parser with only the members
// the project calls. A missing key reads as null; values that are not objects or arrays keep their text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType { Array = 1, Object = 2, String = 3, Number = 4, NullValue = 5, Boolean = 6 }

    public abstract class JSONNode
    {
        public abstract JSONNodeType Tag { get; }
        public virtual string Value => string.Empty;
        public virtual int Count => 0;
        public virtual JSONNode this[string key] { get => null; set { } }
        public virtual JSONNode this[int index] { get => null; set { } }
        public JSONArray AsArray => this as JSONArray;

        public static implicit operator string(JSONNode node) => node?.Value;
        public static implicit operator JSONNode(string s) => s == null ? null : new JSONLeaf(s, JSONNodeType.String);

        internal static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
                }
            }
            return sb.Append('"').ToString();
        }
    }

    // Strings, numbers, booleans and null.
    internal sealed class JSONLeaf : JSONNode
    {
        readonly string value;
        readonly JSONNodeType tag;
        public JSONLeaf(string value, JSONNodeType tag) { this.value = value; this.tag = tag; }
        public override JSONNodeType Tag => tag;
        public override string Value => value;
        public override string ToString() => tag == JSONNodeType.String ? Quote(value) : value;
    }

    public class JSONObject : JSONNode
    {
        readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();
        public override JSONNodeType Tag => JSONNodeType.Object;
        /// <summary>
        /// SimpleJSON's own JSONObject also answers obj[0] with the value at that position; no such
        /// override exists here, so an int index on an object falls to the base indexer and gives
        /// null.
        /// </summary>
        public override int Count => dict.Count;
        public override JSONNode this[string key]
        {
            // SimpleJSON returns a lazy creator here, which compares equal to null, adds the key
            // when assigned to and lets node["a"]["b"] go on; this stub gives a plain null, so
            // that chain throws NullReferenceException when "a" is missing.
            get => dict.TryGetValue(key, out var n) ? n : null;
            set => dict[key] = value;
        }
        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => dict.GetEnumerator();
        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var kv in dict) parts.Add(Quote(kv.Key) + ":" + (kv.Value?.ToString() ?? "null"));
            return "{" + string.Join(",", parts) + "}";
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();
        public override JSONNodeType Tag => JSONNodeType.Array;
        public override int Count => list.Count;
        public override JSONNode this[int index]
        {
            // An index out of range gives a plain null, where SimpleJSON returns a lazy creator
            // that compares equal to null.
            get => index >= 0 && index < list.Count ? list[index] : null;
            set { if (index >= 0 && index < list.Count) list[index] = value; else list.Add(value); }
        }
        public IEnumerator<JSONNode> GetEnumerator() => list.GetEnumerator();
        public override string ToString() => "[" + string.Join(",", list.ConvertAll(n => n?.ToString() ?? "null")) + "]";
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            int i = 0;
            var node = ParseValue(text, ref i);
            SkipSpace(text, ref i);
            if (i < text.Length) throw new FormatException("JSON: unexpected text at " + i);
            return node;
        }

        static void SkipSpace(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        static JSONNode ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON: unexpected end");
            char c = s[i];
            if (c == '{')
            {
                var obj = new JSONObject();
                i++; SkipSpace(s, ref i);
                if (i < s.Length && s[i] == '}') { i++; return obj; }
                while (true)
                {
                    SkipSpace(s, ref i);
                    string key = ParseString(s, ref i);
                    SkipSpace(s, ref i);
                    Expect(s, ref i, ':');
                    obj[key] = ParseValue(s, ref i);
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    Expect(s, ref i, '}');
                    return obj;
                }
            }
            if (c == '[')
            {
                var arr = new JSONArray();
                i++; SkipSpace(s, ref i);
                if (i < s.Length && s[i] == ']') { i++; return arr; }
                while (true)
                {
                    arr[arr.Count] = ParseValue(s, ref i);
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    Expect(s, ref i, ']');
                    return arr;
                }
            }
            if (c == '"') return new JSONLeaf(ParseString(s, ref i), JSONNodeType.String);
            int start = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
            string word = s.Substring(start, i - start);
            if (word == "true" || word == "false") return new JSONLeaf(word, JSONNodeType.Boolean);
            if (word == "null") return new JSONLeaf(word, JSONNodeType.NullValue);
            if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) return new JSONLeaf(word, JSONNodeType.Number);
            throw new FormatException("JSON: bad value '" + word + "'");
        }

        static void Expect(string s, ref int i, char c)
        {
            if (i >= s.Length || s[i] != c) throw new FormatException("JSON: expected '" + c + "' at " + i);
            i++;
        }

        static string ParseString(string s, ref int i)
        {
            Expect(s, ref i, '"');
            var sb = new StringBuilder();
            while (i < s.Length && s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\') { sb.Append(c); continue; }
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; break;
                    default: sb.Append(e); break;
                }
            }
            Expect(s, ref i, '"');
            return sb.ToString();
        }
    }
}
