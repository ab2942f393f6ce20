/*
 * Player requests sent through the shared WraperClass client; each packs its arguments into a
 * byte-keyed table with a command code and passes integers from the reply to the caller.
 */
using Fennec.Client;
using Fennec.Client.XDO;
using FENLEDEX;
using System;

public static class PlayerWS
{
    public static void GetEnergy(Action<int> callback)
    {
        var client = WraperClass.Instance.Client;
        client.SendRequest(new XShort(0x0B), new XTable(), (c, r) =>
        {
            callback(r.Data.GetInt(0x00));
        });
    }

    /// <summary>
    /// Sends the new energy at key 0; the callback gets the integer at reply key 0.
    /// </summary>
    public static void ChangeEnergy(int energy, Action<int> callback)
    {
        var client = WraperClass.Instance.Client;
        client.SendRequest(new XShort(0x0C), new XTable().AsInt(0x00, energy), (c, r) =>
        {
            callback(r.Data.GetInt(0x00));
        });
    }

    /// <summary>
    /// Reads two integers, keys 0 and 1, and passes them in that order.
    /// </summary>
    public static void GetBalance(Action<int, int> callback)
    {
        var client = WraperClass.Instance.Client;
        client.SendRequest(new XShort(0x13), new XTable(), (c, r) =>
        {
            callback(r.Data.GetInt(0x00), r.Data.GetInt(0x01));
        });
    }

    public static void GetCharacters(Action<CharacterData[]> callback)
    {
        var client = WraperClass.Instance.Client;
        client.SendRequest(new XShort(0x1E), new XTable(), (c, r) =>
        {
            callback(new CharacterData[0]);
        });
    }
}
