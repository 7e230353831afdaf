/*
 * Adds a watermark text to the formula editor base, as a plain property with no change
 * notification.
 */
using MyKernel.RUI.VueModele;


namespace MyKernel.RUI.VueModele {
    public abstract class FormuleModifierFiligraneBaseDC : FormuleModifierBaseDC {
        private string _Filigrane;

        public string Filigrane {
            get {
                return _Filigrane;
            }
            set {
                _Filigrane = value;
            }
        }
    }
}
