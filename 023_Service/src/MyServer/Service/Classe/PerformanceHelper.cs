/*
 * Reads two system performance counters, created once in the static constructor, to report
 * available CPU and available memory.
 */
using System.Diagnostics;
using System.Threading;

namespace MyServer.Service.Classe
{
    public static class PerformanceHelper
    {
        private static readonly PerformanceCounter compteurCpu;
        private static readonly PerformanceCounter compteurMemoire;
        private static bool premiereLecture;

        static PerformanceHelper()
        {
            premiereLecture = true;
            compteurCpu = new PerformanceCounter(StringResolver.Resolve(2123238232), StringResolver.Resolve(2123238312), StringResolver.Resolve(2123238273));
            compteurMemoire = new PerformanceCounter(StringResolver.Resolve(2123238292), StringResolver.Resolve(2123238299));
        }

        public static float GetCPUDisponible()
        {
            if (premiereLecture)
            {
                // The first NextValue of a rate counter yields 0, so the counter is read once and
                // the thread sleeps 100 ms before the real sample; only the first call pays this
                // delay.
                compteurCpu.NextValue();
                premiereLecture = false;
                Thread.Sleep(100);
            }

            // The reading is subtracted from 100, so a reading of 30 gives 70.
            return 100f - compteurCpu.NextValue();
        }

        public static float GetMemoireDisponible()
        {
            return compteurMemoire.NextValue();
        }
    }
}
