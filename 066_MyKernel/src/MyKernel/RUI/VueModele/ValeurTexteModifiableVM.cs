/*
 * Extends the text value with an editable name and two edit-state properties. Each setter stores
 * its value and then raises a property-change notification so bound views refresh. Renaming also
 * raises NomChanged after that notification, so listeners see the new name already stored.
 * IsInEdition and NomEnCoursRenommage hold view state only, and nothing here copies
 * NomEnCoursRenommage into Nom.
 */
using System;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    public class ValeurTexteModifiableVM : ValeurTexteVM
    {
        #region Events

        public event EventHandler NomChanged;

        #endregion


        #region Constructeurs

        public ValeurTexteModifiableVM(string nom, ISelecteur selecteur) : base(nom, selecteur) { }

        #endregion


        #region Proprietes

        /// <summary>
        /// Hides the base read-only Nom with a settable one, so code holding a ValeurTexteVM
        /// reference still sees only the getter and cannot rename through it.
        /// </summary>
        public new string Nom
        {
            get { return base.Nom; }
            set
            {
                _Nom = value;
                OnPropertyChanged(NomName);
                // Raised on every assignment, even when the value is unchanged, because no
                // comparison is made.
                NomChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public static readonly string IsInEditionName = MyCore.FW.Helper.ReflexionHelper<ValeurTexteModifiableVM>.GetNomMembreAvecAjout(  _owner => _owner.IsInEdition);
        private bool _isInEdition;
        public bool IsInEdition
        {
            get => _isInEdition;
            set
            {
                _isInEdition = value;
                OnPropertyChanged(IsInEditionName);
            }
        }

        private static readonly string NomEnCoursRenommageName = MyCore.FW.Helper.ReflexionHelper<ValeurTexteModifiableVM>.GetNomMembreAvecAjout( _owner => _owner.NomEnCoursRenommage);
        private string _nomEnCoursRenommage;
        public string NomEnCoursRenommage
        {
            get
            {
                return _nomEnCoursRenommage;
            }
            set
            {
                _nomEnCoursRenommage = value;
                OnPropertyChanged(NomEnCoursRenommageName);
            }
        }

        #endregion
    }
}
