using System;
using GalroVik.FW.Events;
using GalroVik.RUI.VueModele;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// A key and its value (a connection's variable or parameter), checked by one rule such as
    /// the key's uniqueness.
    /// </summary>
    public class MyItemAvecUneRegleVM : VueModeleBase
    {
        private string _clef;
        private string _valeur;
        private RegleBase _regle;

        public MyItemAvecUneRegleVM(string clef, string valeur)
        {
            _clef = clef;
            _valeur = valeur;
        }

        /// <summary>Raised with the old and the new key when the key changes.</summary>
        public event EventHandler<EventArgsValue<string>> ClefChanged;

        public string Clef
        {
            get => _clef;
            set
            {
                if (_clef == value) return;
                string ancienne = _clef;
                _clef = value;
                OnPropertyChanged(nameof(Clef));
                ClefChanged?.Invoke(this, new EventArgsValue<string>(ancienne, value));
                _regle?.Verifier();
            }
        }

        public string Valeur
        {
            get => _valeur;
            set
            {
                _valeur = value;
                OnPropertyChanged(nameof(Valeur));
            }
        }

        /// <summary>The rule on the key; it is checked when it is set and when the key changes.</summary>
        public RegleBase Regle
        {
            get => _regle;
            set
            {
                _regle = value;
                _regle?.Verifier();
                OnPropertyChanged(nameof(Regle));
            }
        }

        /// <summary>An item without a rule is valid.</summary>
        public bool IsValid => _regle == null || _regle.IsRespected;
    }
}
