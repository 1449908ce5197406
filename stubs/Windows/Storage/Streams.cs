// Stand-in for Windows.Storage.Streams.DataReader, DataWriter and InputStreamOptions: a reader that
// loads bytes from a stream into its buffer and hands them out, and a writer that buffers bytes and
// stores them into a stream. The streams are a socket's System.Net.Sockets.NetworkStream.
using global::System;
using global::System.IO;
using global::System.Threading.Tasks;

namespace Windows.Storage.Streams
{
    public enum InputStreamOptions
    {
        None,
        Partial,
    }

    public sealed class DataReader : IDisposable
    {
        private readonly Stream stream;

        private byte[] buffer = new byte[0];

        private int position;

        public DataReader(Stream inputStream)
        {
            stream = inputStream;
        }

        public InputStreamOptions InputStreamOptions { get; set; }

        public uint UnconsumedBufferLength
        {
            get { return (uint)(buffer.Length - position); }
        }

        /// <summary>
        /// Loads up to count more bytes: with Partial, what the first read gives; else until count
        /// bytes are in or the stream ends. Gives the number of bytes loaded, 0 at the end of the stream.
        /// </summary>
        public async Task<uint> LoadAsync(uint count)
        {
            int unconsumed = buffer.Length - position;
            byte[] loaded = new byte[unconsumed + count];
            Array.Copy(buffer, position, loaded, 0, unconsumed);

            int read = 0;
            while (read < count)
            {
                int n = await stream.ReadAsync(loaded, unconsumed + read, (int)count - read);
                read += n;
                if (n == 0 || InputStreamOptions == InputStreamOptions.Partial)
                {
                    break;
                }
            }

            Array.Resize(ref loaded, unconsumed + read);
            buffer = loaded;
            position = 0;
            return (uint)read;
        }

        /// <summary>
        /// Fills value from the loaded bytes and consumes them.
        /// </summary>
        public void ReadBytes(byte[] value)
        {
            Array.Copy(buffer, position, value, 0, value.Length);
            position += value.Length;
        }

        /// <summary>
        /// Closes the stream, as the Windows reader does.
        /// </summary>
        public void Dispose()
        {
            stream.Dispose();
        }
    }

    public sealed class DataWriter : IDisposable
    {
        private readonly Stream stream;

        private readonly MemoryStream buffer = new MemoryStream();

        public DataWriter(Stream outputStream)
        {
            stream = outputStream;
        }

        public void WriteBytes(byte[] value)
        {
            buffer.Write(value, 0, value.Length);
        }

        /// <summary>
        /// Writes the buffered bytes to the stream; gives their number.
        /// </summary>
        public async Task<uint> StoreAsync()
        {
            byte[] bytes = buffer.ToArray();
            buffer.SetLength(0);
            await stream.WriteAsync(bytes, 0, bytes.Length);
            return (uint)bytes.Length;
        }

        /// <summary>
        /// Closes the stream, as the Windows writer does.
        /// </summary>
        public void Dispose()
        {
            stream.Dispose();
        }
    }
}
