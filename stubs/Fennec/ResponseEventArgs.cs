// Stand-in for the Fennec client library's ResponseEventArgs: the server's reply table.
using System;
using Fennec.Client.XDO;

namespace Fennec.Client;

public class ResponseEventArgs : EventArgs
{
    public XTable Data { get; private set; }

    public ResponseEventArgs(XTable data)
    {
        Data = data;
    }
}
