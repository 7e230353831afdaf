/*
 * Wraps one ValeurAttribut for binding with two values fixed at construction: whether it is active
 * and a parent label; deletion is allowed only while active and not locked by inheritance.
 */
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;

namespace MyAdministrator.RUI.VueModele
{
    #region Class

    public sealed class ValeurAttributVM : VueModeleBase
    {
        #region Fields

        private readonly ValeurAttribut _valeur;
        private readonly bool           _isActif;
        private readonly string         _parent;

        #endregion

        #region Constructors

        internal ValeurAttributVM(ValeurAttribut valeur,
                                  bool isActif,
                                  string parent)
        {
            _valeur = valeur;
            _isActif = isActif;
            _parent = parent;
        }

        /// <summary>
        /// Takes the active state from the attribute's IsModifiable and the parent label from the
        /// user's display name.
        /// </summary>
        internal ValeurAttributVM(ValeurAttribut valeur, AttributEtValeursVM attribut, MyKernel.BI.Securite.Classe.UtilisateurBase utilisateur)
            : this(valeur, attribut.IsModifiable, MyKernel.BI.Helper.GestionUtilisateursHelper.GetNomAffiched(utilisateur))
        {
        }

        #endregion

        #region Properties

        public ValeurAttribut Valeur => _valeur;
        public bool IsActif => _isActif;
        public string Parent => _parent;
        /// <summary>
        /// A locked inherited item is never deletable; otherwise IsActif decides.
        /// </summary>
        public bool IsSupprimable => Valeur.Heritage.IsItemVerrouilled? false : IsActif;

        #endregion
    }
    #endregion
}
