/*
 * Window for choosing a palette, bound to a PaletteSelectionVM on its first activation. It keeps
 * its centre in place when its size changes and handles scrolling of its ScrollViewer itself.
 */
using GalroVik.RUI.VueModele;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Markup;

namespace Dialogs
{
    internal sealed partial class PaletteSelectorWindow : GalroVik.RUI.Vue.Fenetres.MyLightWindow
    {
        private readonly PaletteSelectionVM paletteSelectionVM;

        public PaletteSelectorWindow(PaletteSelectionVM e) : base()
        {
            paletteSelectionVM = e;
            InitializeComponent();
        }

        public override string NomUniquePourSizeForm
        {
            get => ConfigStore.zt(1897957530);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // The view model is assigned only while DataContext is empty, so later activations
            // keep any DataContext already set.
            if (DataContext == null)
            {
                DataContext = paletteSelectionVM;
            }
        }

        protected override void OnRenderSizeChanged(System.Windows.SizeChangedInfo e)
        {
            base.OnRenderSizeChanged(e);
            if (e.HeightChanged)
            {
                // Shifts by half the size change to keep the centre fixed: a height change from
                // 600 to 500 moves Top down by 50.
                Top += (e.PreviousSize.Height - e.NewSize.Height) / 2;
            }
            if (e.WidthChanged)
            {
                Left += (e.PreviousSize.Width - e.NewSize.Width) / 2;
            }
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (sender is System.Windows.Controls.ScrollViewer scrollViewer)
            {
                // Scrolls by the raw wheel delta, 120 per notch on a standard wheel; a positive
                // delta (wheel forward) lowers the offset, and Handled stops the default scroll.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
                e.Handled = true;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            // Whenever the content grows taller the view jumps to the bottom so the new content is
            // shown; shrinking or plain scrolling leaves the offset alone.
            if (sender is System.Windows.Controls.ScrollViewer scrollViewer && e.ExtentHeightChange > 0)
            {
                scrollViewer.ScrollToEnd();
            }
        }
    }

}
