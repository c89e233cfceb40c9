/*
 * Times a block of code. Start returns an object whose stopwatch is already running, and disposing
 * it, for example at the end of a using block, stops the watch and shows the elapsed seconds under
 * the given name in an information box.
 */
using System;
using System.Diagnostics;

namespace Dalsara.plus4revitDock18.Utils
{
    public class Benchmark : IDisposable
    {
        private Stopwatch _watch;
        private string _name;
        public static Benchmark Start(string name)
        {
            return new Benchmark(name);
        }

        private Benchmark(string name)
        {
            _name = name;
            _watch = new Stopwatch();
            _watch.Start();
        }
        public void Dispose()
        {
            _watch.Stop();
            var time = _watch.Elapsed.TotalSeconds;
            MessageBoxUtils.ShowInfoMessage($"{_name} Total seconds: {time}");

        }
    }
}
