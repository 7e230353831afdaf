namespace App
{
    internal sealed partial class MainApplication
    {
        /// <summary>
        /// An argument handed on by a later instance counts when it holds text.
        /// </summary>
        private static bool _IsArgumentValide(string argument) => !string.IsNullOrWhiteSpace(argument);

        /// <summary>
        /// A later start brings the running Messenger's main window to the front, and its add-in verb
        /// opens the Center diffusion wizard here.
        /// </summary>
        private static void _TraiterArguments(string[] arguments)
        {
            System.Windows.Application.Current.MainWindow?.Activate();
            DiffusionCenterLauncher.OuvrirAssistantDiffusionCenter(arguments);
        }
    }
}
