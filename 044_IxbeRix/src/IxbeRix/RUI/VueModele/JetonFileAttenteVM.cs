/*
 * View model for a jeton in the waiting queue, showing the launching user and a translated label
 * for its processing state. The constructor sets the initial state silently. Later changes go
 * through DefinirEtatTraitement, which raises the LibelleEtat notification.
 */
using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace IxbeRix.RUI.VueModele
{
    public sealed partial class JetonFileAttenteVM : VueModeleBase<Jeton>
    {
        public string LibelleLanceur => ObjetBinded.NomUtilisateur;

        static JetonFileAttenteVM() { LibelleEtatName = ReflexionHelper<JetonFileAttenteVM>.GetNomMembreAvecAjout(x => x.LibelleEtat); }

        private EnumEtatTraitement etatTraitement; private static readonly string LibelleEtatName;

        internal EnumEtatTraitement EtatTraitement => etatTraitement;

        /// <summary>
        /// LibelleEtat is derived from this field, so its notification is raised on each update.
        /// </summary>
        internal void DefinirEtatTraitement(EnumEtatTraitement value) { etatTraitement = value; OnPropertyChanged(LibelleEtatName); }

        public string LibelleEtat
        {
            get
            {
                return etatTraitement.GetLibelle();
            }
        }


        internal JetonFileAttenteVM(Jeton bindedObject, EnumEtatTraitement etat) : base(bindedObject)
        {
            etatTraitement = etat;
        }
    }
}
