// Stand-in for the Fennec client library's XTable: a byte-keyed table of values, the unit of every request and reply.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Fennec.Client.XDO;

public class XTable
{
    internal readonly SortedDictionary<byte, object> Values = new SortedDictionary<byte, object>();

    public XTable AsString(byte key, string value) { return Set(key, value); }
    public XTable AsInt(byte key, int value) { return Set(key, value); }
    public XTable AsLong(byte key, long value) { return Set(key, value); }
    public XTable AsByte(byte key, byte value) { return Set(key, value); }
    public XTable AsDateTime(byte key, DateTime value) { return Set(key, value); }
    public XTable AsTable(byte key, XTable value) { return Set(key, value); }
    public XTable AsList(byte key, XList value) { return Set(key, value); }
    public XTable AsMap(byte key, XMap value) { return Set(key, value); }

    internal XTable Set(byte key, object value)
    {
        Values[key] = value;
        return this;
    }

    private object Get(byte key)
    {
        object value;
        Values.TryGetValue(key, out value);
        return value;
    }

    // Numbers read back as whatever width is asked for; a missing key reads as 0 or null.
    public int GetInt(byte key) { object v = Get(key); return v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture); }
    public long GetLong(byte key) { object v = Get(key); return v == null ? 0 : Convert.ToInt64(v, CultureInfo.InvariantCulture); }
    public byte GetByte(byte key) { object v = Get(key); return v == null ? (byte)0 : Convert.ToByte(v, CultureInfo.InvariantCulture); }
    public string GetString(byte key) { return Get(key) as string; }
    public XTable GetTable(byte key) { return Get(key) as XTable; }
    public XList GetList(byte key) { return Get(key) as XList; }
    public XMap GetMap(byte key) { return Get(key) as XMap; }

    /// <summary>
    /// A list of strings, or null when the key holds none.
    /// </summary>
    public string[] GetStringArray(byte key)
    {
        XList list = GetList(key);
        if (list == null)
            return null;
        string[] result = new string[list.Count];
        for (int i = 0; i < list.Count; i++)
            result[i] = list.GetString(i);
        return result;
    }

    public string GetDump()
    {
        StringBuilder sb = new StringBuilder();
        Dump(this, sb);
        return sb.ToString();
    }

    internal static void Dump(object value, StringBuilder sb)
    {
        IEnumerable<KeyValuePair<string, object>> pairs = value is XTable table ? table.Values.Select(p => new KeyValuePair<string, object>("0x" + p.Key.ToString("X2"), p.Value))
            : value is XMap map ? map.Values.Select(p => new KeyValuePair<string, object>("\"" + p.Key + "\"", p.Value)) : null;
        if (pairs != null)
        {
            string separator = "{";
            foreach (KeyValuePair<string, object> pair in pairs)
            {
                sb.Append(separator).Append(pair.Key).Append(": ");
                Dump(pair.Value, sb);
                separator = ", ";
            }
            if (separator == "{")
                sb.Append('{');
            sb.Append('}');
        }
        else if (value is XList list)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                sb.Append(i > 0 ? ", " : "");
                Dump(list.Items[i], sb);
            }
            sb.Append(']');
        }
        else
            sb.Append(value is string s ? "\"" + s + "\"" : value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture));
    }
}
