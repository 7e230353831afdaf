namespace Shell
{
    internal sealed partial class MainApplication
    {
        /// <summary>
        /// The update argument: a later instance started with it forwards its arguments to the
        /// first one.
        /// </summary>
        private const string MAJ_CMD = "MAJ";
    }
}
