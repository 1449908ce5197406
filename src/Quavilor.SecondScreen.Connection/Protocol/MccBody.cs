/*
 * Formats the flag as "MCC:true" or "MCC:false" by lowercasing the "True" or "False" that
 * bool.ToString returns.
 */
namespace Quavilor.SecondScreen.Connection.Protocol
{
    public sealed class MccBody : IRtspBody
    {
        public const string MccKey = "MCC";

        public bool IsMcc { get; private set; }

        public MccBody(bool isMcc)
        {
            IsMcc = isMcc;
        }

        public override string ToString()
        {
            return RtspFormat.GetBody(MccKey, IsMcc.ToString().ToLower());
        }
    }
}
