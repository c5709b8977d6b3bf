/*
 * Copies the stream from its current position to the end into memory and returns those bytes as a
 * new array.
 */
using System.IO;
using obbeRa.Services.Interfaces;

namespace obbeRa.Services
{
    public class StreamUtils : IStreamUtils
    {
        public byte[] ToByteArray(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);

            return memory.ToArray();
        }
    }
}
