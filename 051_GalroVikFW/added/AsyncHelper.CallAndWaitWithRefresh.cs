namespace GalroVik.FW.Helper
{
    public static partial class AsyncHelper
    {
        /// <summary>
        /// CallAndWait with its result and a given refresh callback (the desktop's ThreadingHelper pumps its messages).
        /// </summary>
        public static T CallAndWait<T>(Func<Task<T>> fonction, Action rafraichir)
        {
            return RunSync(fonction, rafraichir ?? _rafraichir);
        }
    }
}
