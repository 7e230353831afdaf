using System.Windows.Input;

namespace MyAdministrator.RUI.Vue.Forms
{
    public sealed partial class FormAdministrator
    {
        /// <summary>
        /// The keys that, typed in this order, reveal the hidden button (the program's own sequence is not readable here).
        /// </summary>
        private readonly SequenceTouches _Sequence = new SequenceTouches(Key.A, Key.D, Key.M, Key.I, Key.N);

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
