using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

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
            public void fq(object sender, CancelEventArgs e) => IsCancelled |= e.Cancel;
        }

        /// <summary>
        /// A sequence of keys followed one key at a time; a wrong key starts it again.
        /// </summary>
        private sealed class SequenceTouches(params Key[] touches)
        {
            private int _position;

            public bool IsCompletedBy(Key touche)
            {
                _position = touches[_position] == touche ? _position + 1 : (touches[0] == touche ? 1 : 0);
                if (_position < touches.Length)
                {
                    return false;
                }
                _position = 0;
                return true;
            }
        }
    }
}
