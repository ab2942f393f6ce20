// Stand-in for the Fennec client library's map type: string-keyed XDO values.
using System.Collections.Generic;

namespace Fennec.Client.XDO;

public class XMap
{
    internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

    public int Count { get { return Values.Count; } }

    public void Put(string key, object value) { Values[key] = value; }

    /// <summary>
    /// null when the key is absent.
    /// </summary>
    public object Get(string key)
    {
        object value;
        Values.TryGetValue(key, out value);
        return value;
    }

    public XList GetList(string key) { return Get(key) as XList; }
}
