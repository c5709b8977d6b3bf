/*
 * Holds one asset reading as a pair of reading type name and value text.
 */
namespace obbeRa.Models.ViewModels
{
    public class AssetReadingViewModel
    {
        public string ReadingTypeValue { get; set; }

        public string ReadingTypeName { get; set; }
    }
}
