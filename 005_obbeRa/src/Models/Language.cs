namespace Xamarin.CommunityToolkit.Sample.Models
{
    /// <summary>
    /// A language the user can pick: its display name and its culture code.
    /// </summary>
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
