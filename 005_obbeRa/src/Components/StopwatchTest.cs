using System;
using System.Diagnostics;

namespace obbeRa.Components
{
    /// <summary>
    /// Times the block of a using statement and writes the elapsed time to the debug output.
    /// </summary>
    public class StopwatchTest : IDisposable
    {
        private readonly string name;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public StopwatchTest(string name)
        {
            this.name = name;
        }

        public void Dispose()
        {
            stopwatch.Stop();
            Debug.WriteLine($"{name}: {stopwatch.ElapsedMilliseconds} ms");
        }
    }
}
