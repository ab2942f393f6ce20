// Stand-in for the Fennec client library's XList: an ordered list of XDO values.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Fennec.Client.XDO;

public class XList
{
    internal readonly List<object> Items = new List<object>();

    public int Count { get { return Items.Count; } }

    public void AddTable(XTable value) { Items.Add(value); }
    public void AddString(string value) { Items.Add(value); }

    public int GetInt(int index) { return Convert.ToInt32(Items[index], CultureInfo.InvariantCulture); }
    public string GetString(int index) { return Items[index] as string; }
    public XTable GetTable(int index) { return Items[index] as XTable; }
}
