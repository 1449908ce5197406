/*
 * Parses a register-listener request whose data is a plain integer and logs both the raw text and
 * the result.
 */
using Quavilor.SecondScreen.Diagnostics;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
    public class RegisterListenerRequestData : IpcRequestData
    {
        public RegisterListenerAction Action
        {
            get;
            private set;
        }

        public RegisterListenerRequestData(string data)
        {
            Log.Write("data = " + data);
            // A failed parse leaves 0, so "abc" or null becomes Stop. "1" becomes Start, and other
            // numbers are kept without any range check.
            int.TryParse(data, out int registerListenerAction);
            this.Action = (RegisterListenerAction)registerListenerAction;
            Log.Write("Action = " + this.Action.ToString());
        }
    }
}
