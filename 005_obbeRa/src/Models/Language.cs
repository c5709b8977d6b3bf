/*
 * An immutable pair of a name and a CI value, both set by the constructor.
 */
namespace Xamarin.CommunityToolkit.Sample.Models
{
    public class Language
    {
        public Language(string name, string ci)
        {
            Name = name;
            CI = ci;
        }

        public string Name { get; }

        public string CI { get; }
    }
}
