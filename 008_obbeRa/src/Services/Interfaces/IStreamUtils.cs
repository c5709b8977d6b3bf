/*
 * Declares copying a stream's content into a byte array.
 */
using System.IO;

namespace obbeRa.Services.Interfaces
{
    public interface IStreamUtils
    {
        byte[] ToByteArray(Stream stream);
    }
}
