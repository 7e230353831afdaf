using System.Windows.Input;
using GalroVik.RUI.Vue.Helpers;

namespace MyAdministrator.RUI.Vue.Forms
{
    public sealed partial class FormAdministrator
    {
        /// <summary>
        /// The keys that, typed in this order, reveal the hidden button (the program's own sequence is not readable here).
        /// </summary>
        private readonly SequenceTouches _Sequence = new SequenceTouches(Key.A, Key.D, Key.M, Key.I, Key.N);
    }
}
