/*
 * Startup splash window that fills its texts and icon from constructor arguments and tints the
 * icon, title and subtitle with the one brush it is given. The user can drag it with the left
 * mouse button, and ShutdownDispatcher stops the dispatcher that owns it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalroVik.FW.Diagnostics;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour SplashWindow.xaml
    /// </summary>
    internal sealed partial class SplashWindow : Window
    {
        public SplashWindow(SolidColorBrush brush, ImageSource image, string title, string subtitle, string body, string footer)
        {
            UseLayoutRounding = true;
            InitializeComponent();
            iconDrawing.Brush = brush;
            iconImage.Source = image;
            titleText.Text = title;
            titleText.Foreground = brush;
            subtitleText.Text = subtitle;
            subtitleText.Foreground = brush;
            bodyText.Text = body;
            footerText.Text = footer;
            MouseLeftButtonDown += SplashWindow_MouseLeftButtonDown;
            // The diagnostics flag turns off always-on-top. Otherwise Topmost keeps the value set
            // by the markup.
            if (Diagnostics.IsDesactiverTopMost)
            {
                Topmost = false;
            }

            Closing += SplashWindow_Closing;
        }

        /// <summary>
        /// Detaches both handlers once closing starts, so the window no longer drags and this
        /// handler does not run again.
        /// </summary>
        private void SplashWindow_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            MouseLeftButtonDown -= SplashWindow_MouseLeftButtonDown;
            Closing -= SplashWindow_Closing;
        }

        private void SplashWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        internal void ShutdownDispatcher()
        {
            try
            {
                // Stops the message loop of the dispatcher that owns this window. Any exception is
                // caught and dropped.
                Dispatcher.InvokeShutdown();
            }
            catch
            {
            }
        }
    }
}
