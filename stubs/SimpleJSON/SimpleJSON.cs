// Stand-in for SimpleJSON: a small JSON reader/writer with the node API the game uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }

    public abstract class JSONNode
    {
        // Missing keys answer null, so callers can test `node["x"] != null`.
        public virtual JSONNode this[string aKey] => null;

        public virtual string Value => string.Empty;

        public JSONArray AsArray => this as JSONArray;

        // Yields the child nodes (array items, object values).
        public virtual IEnumerator GetEnumerator()
        {
            yield break;
        }

        internal abstract void Write(StringBuilder sb);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;

        // A JSON null value compares equal to null, as a missing node does.
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a is JSONNull;
            bool bNull = b is null || b is JSONNull;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public override bool Equals(object obj) => ReferenceEquals(this, obj);

        public override int GetHashCode() => base.GetHashCode();

        // Null when the text is null, empty or not valid JSON.
        public static JSONNode Parse(string aJSON)
        {
            try
            {
                JSONReader reader = new JSONReader(aJSON ?? string.Empty);
                JSONNode node = reader.ReadValue();
                return reader.Peek() == '\0' ? node : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                int at = "\"\\\n\r\t".IndexOf(c);
                sb.Append(at >= 0 ? "\\" + "\"\\nrt"[at] : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
            }
            sb.Append('"');
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly Dictionary<string, JSONNode> m_Items = new Dictionary<string, JSONNode>();

        /// <summary>
        /// A missing key gives a real null here, so `node["x"].Value` throws a
        /// NullReferenceException. SimpleJSON instead returns a placeholder node that compares
        /// equal to null.
        /// </summary>
        public override JSONNode this[string aKey] => m_Items.TryGetValue(aKey, out JSONNode node) ? node : null;

        internal void Set(string key, JSONNode value) => m_Items[key] = value;

        /// <summary>
        /// Yields only the values. SimpleJSON's object enumerator yields KeyValuePair&lt;string,
        /// JSONNode&gt; entries, so code that casts the items to pairs fails against this stub.
        /// </summary>
        public override IEnumerator GetEnumerator() => m_Items.Values.GetEnumerator();

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            foreach (KeyValuePair<string, JSONNode> item in m_Items)
            {
                if (sb[sb.Length - 1] != '{')
                {
                    sb.Append(',');
                }
                WriteString(sb, item.Key);
                sb.Append(':');
                item.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_Items = new List<JSONNode>();

        internal void Add(JSONNode value) => m_Items.Add(value);

        public override IEnumerator GetEnumerator() => m_Items.GetEnumerator();

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                m_Items[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONString : JSONNode
    {
        private readonly string m_Data;

        public JSONString(string data)
        {
            m_Data = data;
        }

        public override string Value => m_Data;

        internal override void Write(StringBuilder sb) => WriteString(sb, m_Data);
    }

    // Numbers, true/false and null: kept as their JSON text.
    public class JSONNumber : JSONNode
    {
        private readonly string m_Data;

        public JSONNumber(string data)
        {
            m_Data = data;
        }

        public override string Value => m_Data;

        internal override void Write(StringBuilder sb) => sb.Append(m_Data);
    }

    /// <summary>
    /// Derives from JSONNumber in this stub, so `is JSONNumber` is true for booleans and, below,
    /// for null. In SimpleJSON, JSONBool and JSONNull derive from JSONNode directly.
    /// </summary>
    public class JSONBool : JSONNumber
    {
        public JSONBool(bool data) : base(data ? "true" : "false")
        {
        }
    }

    public class JSONNull : JSONNumber
    {
        public JSONNull() : base("null")
        {
        }
    }

    // Recursive-descent reader; throws FormatException on bad input.
    internal class JSONReader
    {
        private readonly string m_Text;
        private int m_Pos;

        public JSONReader(string text)
        {
            m_Text = text;
        }

        // Next non-space character, or '\0' at the end.
        public char Peek()
        {
            while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos]))
            {
                m_Pos++;
            }
            return m_Pos < m_Text.Length ? m_Text[m_Pos] : '\0';
        }

        private char Next()
        {
            return Peek() != '\0' ? m_Text[m_Pos++] : throw new FormatException("JSON: unexpected end");
        }

        private void Expect(char c)
        {
            if (Next() != c)
            {
                throw new FormatException("JSON: '" + c + "' expected at " + (m_Pos - 1));
            }
        }

        public JSONNode ReadValue()
        {
            char c = Peek();
            if (c == '{' || c == '[')
            {
                m_Pos++;
                char end = c == '{' ? '}' : ']';
                JSONObject obj = c == '{' ? new JSONObject() : null;
                JSONArray array = obj == null ? new JSONArray() : null;
                if (Peek() == end)
                {
                    m_Pos++;
                    return (JSONNode)obj ?? array;
                }
                do
                {
                    if (obj != null)
                    {
                        string key = ReadString();
                        Expect(':');
                        obj.Set(key, ReadValue());
                    }
                    else
                    {
                        array.Add(ReadValue());
                    }
                }
                while (Peek() == ',' && Next() == ',');
                Expect(end);
                return (JSONNode)obj ?? array;
            }
            if (c == '"')
            {
                return new JSONString(ReadString());
            }
            int start = m_Pos;
            while (m_Pos < m_Text.Length && (char.IsLetterOrDigit(m_Text[m_Pos]) || "+-.".IndexOf(m_Text[m_Pos]) >= 0))
            {
                m_Pos++;
            }
            string word = m_Text.Substring(start, m_Pos - start);
            switch (word)
            {
                case "true": return new JSONBool(true);
                case "false": return new JSONBool(false);
                case "null": return new JSONNull();
            }
            if (word.Length == 0 || !char.IsDigit(word[word.Length - 1]) || !double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                throw new FormatException("JSON: bad value at " + start);
            }
            return new JSONNumber(word);
        }

        private string ReadString()
        {
            Expect('"');
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                char c = m_Pos < m_Text.Length ? m_Text[m_Pos++] : throw new FormatException("JSON: unterminated string");
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c == '\\' && m_Pos < m_Text.Length)
                {
                    c = m_Text[m_Pos++];
                    int at = "\"\\/bfnrt".IndexOf(c);
                    if (at >= 0)
                    {
                        c = "\"\\/\b\f\n\r\t"[at];
                    }
                    else if (c == 'u' && m_Pos + 4 <= m_Text.Length && int.TryParse(m_Text.AsSpan(m_Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                    {
                        c = (char)code;
                        m_Pos += 4;
                    }
                    else
                    {
                        throw new FormatException("JSON: bad escape at " + m_Pos);
                    }
                }
                sb.Append(c);
            }
        }
    }
}
