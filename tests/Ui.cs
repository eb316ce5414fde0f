/*
 * Helpers for the WinForms tests: waiting while pumping messages and finding controls by name. The
 * assembly attribute makes all tests run one at a time, since they share Application.OpenForms and
 * environment variables.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Ui
    {
        /// <summary>Pumps the message loop until the condition holds, failing after the time limit.</summary>
        public static void WaitFor(Func<bool> condition, string what, int seconds = 10)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                // The condition is checked before each pump, and the assertion fails only once the
                // time limit has passed.
                Assert.True(sw.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what);
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all nested controls; Single throws unless exactly one control has the name.
            return (T)parent.Controls.Find(name, true).Single();
        }
    }
}
