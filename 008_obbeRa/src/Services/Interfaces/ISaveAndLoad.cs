/*
 * Declares saving raw image bytes under a given file name.
 */
using solneRen.MobileForms.Models;

namespace obbeRa.Services.Interfaces
{
    public interface ISaveAndLoad
    {
        void SaveImage(string filename, byte[] image);
    }
}
