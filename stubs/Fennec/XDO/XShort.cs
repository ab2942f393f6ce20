// Stand-in for the Fennec client library's XShort: a request code.
namespace Fennec.Client.XDO;

public struct XShort
{
    public readonly short Value;

    public XShort(short value)
    {
        Value = value;
    }
}
