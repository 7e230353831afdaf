using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.Vue.Helpers;

namespace IxbeRix.RUI.Vue.Fenetres
{
    public sealed partial class FormCyritia
    {
        /// <summary>
        /// The keys that, typed in this order, reveal the admin button (the program's own sequence is not readable here).
        /// </summary>
        private readonly SequenceTouches _Sequence = new SequenceTouches(Key.A, Key.D, Key.M, Key.I, Key.N);

        private void Wizzz_OnClick(object sender, RoutedEventArgs e)
        {
        }

        private sealed partial class CloseState
        {
            /// <summary>
            /// Records that a window refused to close, which stops closing the others.
            /// </summary>
            public void OnWindowClosing(object sender, CancelEventArgs e) => IsCancelled |= e.Cancel;
        }
    }
}
