// Stand-in for the SimpleJSON library (namespace SimpleJSON): JSON.Parse really parses JSON into JSONNode
// trees. A missing key or index gives a node that == null, converts to a null string and can be indexed
// further without throwing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public enum JSONNodeType
    {
        Missing,
        Null,
        String,
        Number,
        Bool,
        Array,
        Object
    }

    public class JSONNode
    {
        /// <summary>
        /// One shared read-only node stands for every missing key or index; in the real library the
        /// placeholder creates the key when assigned to, which this stub cannot do, having no
        /// setters.
        /// </summary>
        private static readonly JSONNode Missing = new JSONNode(JSONNodeType.Missing, null);

        public readonly JSONNodeType Tag;
        private readonly string value;
        private readonly List<JSONNode> items;
        private readonly Dictionary<string, JSONNode> members;

        internal JSONNode(JSONNodeType tag, string value)
        {
            Tag = tag;
            this.value = value;
            if (tag == JSONNodeType.Array)
            {
                items = new List<JSONNode>();
            }
            else if (tag == JSONNodeType.Object)
            {
                members = new Dictionary<string, JSONNode>();
            }
        }

        public JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                // A node that is not an object gives Missing here, and the int indexer does the
                // same for non-arrays; the real library's base indexers give null for such nodes,
                // so indexing further there throws.
                return members != null && key != null && members.TryGetValue(key, out node) ? node : Missing;
            }
        }

        public JSONNode this[int index]
        {
            get { return items != null && index >= 0 && index < items.Count ? items[index] : Missing; }
        }

        public int Count
        {
            get { return items != null ? items.Count : members != null ? members.Count : 0; }
        }

        public IEnumerable<JSONNode> Children
        {
            get { return items != null ? items : members != null ? members.Values : (IEnumerable<JSONNode>)Array.Empty<JSONNode>(); }
        }

        public IEnumerable<string> Keys
        {
            get { return members != null ? members.Keys : (IEnumerable<string>)Array.Empty<string>(); }
        }

        /// <summary>The text of a string, number or bool; "" for other nodes.</summary>
        public string Value
        {
            // A JSON null gives "" here; the real library's null node gives the text "null".
            get { return value ?? ""; }
        }

        public double AsDouble
        {
            get
            {
                double d;
                if (Tag == JSONNodeType.Bool)
                {
                    return value == "true" ? 1 : 0;
                }
                return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
        }

        public int AsInt
        {
            get
            {
                int i;
                return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : (int)AsDouble;
            }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public bool AsBool
        {
            // Only the exact text "true" or a non-zero number counts as true here, so "True" or
            // "yes" give false; the real library accepts any casing of true/false and treats any
            // other non-empty text as true.
            get { return value == "true" || AsDouble != 0; }
        }

        public JSONNode AsArray
        {
            get { return items != null ? this : null; }
        }

        public JSONNode AsObject
        {
            get { return members != null ? this : null; }
        }

        private bool IsNull
        {
            get { return Tag == JSONNodeType.Missing || Tag == JSONNodeType.Null; }
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = a is null || a.IsNull;
            JSONNode bNode = b as JSONNode;
            return aNull && (b == null || (bNode != null && bNode.IsNull));
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void Write(StringBuilder sb)
        {
            switch (Tag)
            {
                case JSONNodeType.String:
                    Quote(sb, value);
                    break;
                case JSONNodeType.Number:
                case JSONNodeType.Bool:
                    sb.Append(value);
                    break;
                case JSONNodeType.Array:
                    sb.Append('[');
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        items[i].Write(sb);
                    }
                    sb.Append(']');
                    break;
                case JSONNodeType.Object:
                    sb.Append('{');
                    bool first = true;
                    foreach (KeyValuePair<string, JSONNode> m in members)
                    {
                        if (!first)
                        {
                            sb.Append(',');
                        }
                        first = false;
                        Quote(sb, m.Key);
                        sb.Append(':');
                        m.Value.Write(sb);
                    }
                    sb.Append('}');
                    break;
                default:
                    sb.Append("null");
                    break;
            }
        }

        private static void Quote(StringBuilder sb, string s)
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
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        internal void Add(JSONNode item)
        {
            items.Add(item);
        }

        internal void Add(string key, JSONNode member)
        {
            members[key] = member;
        }
    }

    public static class JSON
    {
        /// <summary>Parses one JSON value; throws FormatException on malformed text.</summary>
        public static JSONNode Parse(string text)
        {
            int pos = 0;
            JSONNode node = ParseValue(text, ref pos);
            SkipSpace(text, ref pos);
            if (pos != text.Length)
            {
                throw new FormatException("JSON: unexpected text at " + pos);
            }
            return node;
        }

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
            {
                pos++;
            }
        }

        private static void Expect(string s, ref int pos, char c)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length || s[pos] != c)
            {
                throw new FormatException("JSON: expected '" + c + "' at " + pos);
            }
            pos++;
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
            {
                throw new FormatException("JSON: unexpected end");
            }
            char c = s[pos];
            if (c == '{')
            {
                var node = new JSONNode(JSONNodeType.Object, null);
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return node;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    string key = ParseString(s, ref pos);
                    Expect(s, ref pos, ':');
                    node.Add(key, ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect(s, ref pos, '}');
                    return node;
                }
            }
            if (c == '[')
            {
                var node = new JSONNode(JSONNodeType.Array, null);
                pos++;
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ']')
                {
                    pos++;
                    return node;
                }
                while (true)
                {
                    node.Add(ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect(s, ref pos, ']');
                    return node;
                }
            }
            if (c == '"')
            {
                return new JSONNode(JSONNodeType.String, ParseString(s, ref pos));
            }
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.'))
            {
                pos++;
            }
            string word = s.Substring(start, pos - start);
            double number;
            if (word == "true" || word == "false")
            {
                return new JSONNode(JSONNodeType.Bool, word);
            }
            if (word == "null")
            {
                return new JSONNode(JSONNodeType.Null, null);
            }
            if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return new JSONNode(JSONNodeType.Number, word);
            }
            throw new FormatException("JSON: unexpected '" + word + "' at " + start);
        }

        private static string ParseString(string s, ref int pos)
        {
            if (pos >= s.Length || s[pos] != '"')
            {
                throw new FormatException("JSON: expected string at " + pos);
            }
            pos++;
            var sb = new StringBuilder();
            while (pos < s.Length && s[pos] != '"')
            {
                char c = s[pos++];
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                {
                    break;
                }
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
                        pos += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            Expect(s, ref pos, '"');
            return sb.ToString();
        }
    }
}
