/*
 * The contract for messages that can be turned into a ValueSet for transport.
 */
using Windows.Foundation.Collections;

namespace Quavilor.SecondScreen.NearbyDevices.Ipc
{
	public interface IIpc
	{
		ValueSet ToValueSet();
	}
}
