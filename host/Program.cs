// The host's part of the Android head (MainActivity and AndroidInitializer) for a run on this machine, with no screen.
namespace obbeRa.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.Error.WriteLine("obbeRa: the app cannot start yet; its start is being joined (see README).");
            return 1;
        }
    }
}
