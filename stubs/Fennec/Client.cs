// Stand-in for the Fennec client library's Client: it reaches the in-process game server (Fennec.Server.GameServer), no network.
using Fennec.Client.XDO;
using Fennec.Server;
using UnityEngine;

namespace Fennec.Client;

public delegate void ConnectHandler(Client client, bool connected);
public delegate void ResponseHandler(Client client, ResponseEventArgs args);

public class Client
{
    private bool connected;

    public bool IsConnected { get { return connected && GameServer.Reachable; } }

    /// <summary>
    /// Whatever the host and port: the server is in-process. An unreachable server never calls back.
    /// </summary>
    public void Connect(string host, int port, string zone, ConnectHandler callback)
    {
        if (!GameServer.Reachable)
            return;
        Engine.Post(() =>
        {
            connected = true;
            if (callback != null)
                callback(this, true);
        });
    }

    /// <summary>
    /// The server answers at once; the reply reaches the callback on the next frame. Without a
    /// connection the request is dropped and no reply comes.
    /// </summary>
    public void SendRequest(XShort code, XTable data, ResponseHandler callback)
    {
        if (!IsConnected)
            return;
        XTable reply = GameServer.Handle(this, code.Value, data);
        Engine.Post(() =>
        {
            if (callback != null)
                callback(this, new ResponseEventArgs(reply));
        });
    }
}
