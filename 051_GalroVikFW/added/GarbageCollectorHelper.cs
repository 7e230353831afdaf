namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Frees the memory of closed windows and undone steps.
    /// </summary>
    public static class GarbageCollectorHelper
    {
        public static void Collecter()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        public static Task CollecterAsync() => Task.Run(Collecter);
    }
}
