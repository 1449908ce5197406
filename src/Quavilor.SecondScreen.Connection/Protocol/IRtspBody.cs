namespace Quavilor.SecondScreen.Connection.Protocol
{
    /// <summary>
    /// The body of an RtspPacket; its ToString gives the body line, "Key:value", as it goes on the wire.
    /// </summary>
    public interface IRtspBody
    {
    }
}
