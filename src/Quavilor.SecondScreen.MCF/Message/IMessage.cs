namespace Quavilor.SecondScreen.MCF.Message
{
    /// <summary>
    /// A message sent to a device; it goes out as the text its ToString gives.
    /// </summary>
    public interface IMessage
    {
    }
}
