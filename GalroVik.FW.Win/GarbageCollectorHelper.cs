namespace GalroVik.FW.Helper
{
    /// <summary>Frees the references to Office objects that are no longer used.</summary>
    public static class GarbageCollectorHelper
    {
        public static void Collecter()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
