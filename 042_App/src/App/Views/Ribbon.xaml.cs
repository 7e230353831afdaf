/*
 * Handles a close-all routed command. The command is always enabled. Executing it closes the
 * application's windows one after another, and stops once a window cancels its own closing.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalroVik.RUI.Composant;
using GalroVik.RUI.VueModele;

namespace App.Views;

internal sealed partial class RibbonHostControl : UserControl
{
    public RibbonHostControl()
    {
        InitializeComponent();
    }

    private void CloseAllCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = true;
    }

    private void CloseAllExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        // The local OnClosing captures this flag, so every window hooked in the loop writes its
        // Cancel result into this same variable.
        var shouldStop = false;
        foreach (Window window in Application.Current.Windows.OfType<Window>())
        {
            // Hooked before the check, so a Closing cancelled by the previous window stops
            // the loop at the next window.
            window.Closing += OnClosing;
            if(shouldStop)
                break;
            // Close raises Closing before it returns, so shouldStop already holds this window's
            // outcome when the next iteration checks it.
            window.Close();
        }

        return;

        void OnClosing(object closingSender, CancelEventArgs args)
        {
            // For example, if the second window's Closing sets Cancel to true, the loop breaks at
            // the third window without closing it.
            shouldStop = args.Cancel;
        }
    }
}
