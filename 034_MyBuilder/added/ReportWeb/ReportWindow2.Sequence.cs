using System.Windows.Input;
using GalroVik.RUI.Vue.Helpers;

namespace App.Views
{
    internal sealed partial class ReportWindow2
    {
        /// <summary>
        /// The keys that, typed in this order, reveal the hidden menu button and the banner (the program's own sequence is not readable here).
        /// </summary>
        private readonly SequenceTouches _Sequence = new SequenceTouches(Key.A, Key.D, Key.M, Key.I, Key.N);
    }

    internal sealed partial class MainRibbonWindow
    {
        /// <summary>
        /// The keys that, typed in this order, reveal the banner (the program's own sequence is not readable here).
        /// </summary>
        private readonly SequenceTouches _Sequence = new SequenceTouches(Key.A, Key.D, Key.M, Key.I, Key.N);
    }
}
