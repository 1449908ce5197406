/*
 * Runs one StreamSocket for a subclass, which sets Socket and then calls Receive. Receive reads in
 * a loop and raises Received for each chunk. SendPacketAsync writes through a DataWriter kept
 * across sends, and Disconnect releases both. When the read loop ends, whether by a zero-byte read
 * or an exception, it calls Disconnect and then raises Disconnected.
 */
using Quavilor.SecondScreen.Diagnostics;
using System;
using System.Threading.Tasks;
using Windows.Networking;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;

namespace Quavilor.SecondScreen.Connection
{
    public class BaseTcp : BaseConnection
    {
        // Notes: http://msdn.microsoft.com/en-us/library/windows/apps/xaml/Hh780592.aspx
        private const int MaxPartialSize = 1024;

        protected StreamSocket Socket { get; set; }

        protected HostName RemoteHostName { get; set; }

        protected string RemoteServiceName { get; set; }

        /// <summary>
        /// Created on the first send and reused after that; Disconnect disposes and clears it, so
        /// the next socket gets a fresh writer.
        /// </summary>
        private DataWriter writer;

        /// <summary>
        /// Each resource is released in its own try block, so a failure disposing the writer still
        /// lets the socket be disposed. Calling this again when both are null does nothing.
        /// </summary>
        public void Disconnect()
        {
            Log.Write("(+)");

            try
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer = null;
                }
            }
            catch (Exception e)
            {
                Log.Write("Exception : " + e.Message);
            }

            try
            {
                if (Socket != null)
                {
                    Socket.Dispose();
                    Socket = null;
                }
            }
            catch (Exception e)
            {
                Log.Write("Exception : " + e.Message);
            }
        }

        protected async void Receive()
        {
            try
            {
                if (Socket == null)
                {
                    Log.Write("socket is null.");
                    return;
                }

                using (DataReader reader = new DataReader(Socket.InputStream))
                {
                    // With Partial, LoadAsync completes once any bytes are ready, up to 1024. One
                    // Received event therefore carries a chunk of the stream, so a message sent by
                    // the peer may be split across events or several may be joined in one.
                    reader.InputStreamOptions = InputStreamOptions.Partial;
                    while (true)
                    {
                        // Read first 1024 bytes (max) from the stream.
                        await reader.LoadAsync(MaxPartialSize);

                        // Check if no data was received.
                        if (reader.UnconsumedBufferLength == 0)
                        {
                            // Zero bytes after a load means the peer closed its side, which ends
                            // the loop.
                            Log.Write("Load failed");
                            break;
                        }

                        Log.Write("Packet received. length = " + reader.UnconsumedBufferLength);
                        // A new array is allocated for each chunk, so handlers may keep it.
                        var packet = new byte[reader.UnconsumedBufferLength];
                        reader.ReadBytes(packet);

                        OnReceived(Socket.Information.RemoteHostName, packet);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Write("Exception : " + e.Message);
            }

            Disconnect();
            OnDisconnected();
        }

        public async Task SendPacketAsync(byte[] packet)
        {
            if (packet == null)
            {
                throw new ArgumentNullException("packet is null.");
            }
            Log.Write("(+) packet.Length = " + packet.Length);

            // A null packet throws. A missing socket or a write failure is only logged, so the
            // caller's await completes without error.
            try
            {
                if (Socket == null)
                {
                    Log.Write("socket is null.");
                    return;
                }

                if (writer == null)
                {
                    Log.Write("Create DataWriter");
                    writer = new DataWriter(Socket.OutputStream);
                }

                writer.WriteBytes(packet);
                await writer.StoreAsync();
            }
            catch (Exception e)
            {
                Log.Write("Exception : " + e.Message);
            }
        }
    }
}
