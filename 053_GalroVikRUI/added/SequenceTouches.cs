using System.Windows.Input;

namespace GalroVik.RUI.Vue.Helpers
{
    /// <summary>
    /// A sequence of keys followed one key at a time; a wrong key starts it again. The main windows reveal their hidden
    /// button or menu when it is completed.
    /// </summary>
    public sealed class SequenceTouches(params Key[] touches)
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
