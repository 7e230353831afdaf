/*
 * Wraps a collaborative item for a client view and keeps its lock tooltip and its parent project
 * item's lock state in step. The tooltip picks one of three translated messages: in use,
 * collaboratively blocked, or plainly locked. Changing the in-use flag, or adding or removing a
 * blocker token, each ends by asking the parent to refresh its lock state.
 */
using MyData.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyData.RUI.VueModele
{
    public sealed class ConteneurCollaboratifClientDataVM<T> : ConteneurCollaboratifClientBaseVM<T> where T : IIdentifiable, INom, ICollaboratif
    {
        /// <summary>
        /// Parent told to refresh its lock state after each change here; set once in the
        /// constructor.
        /// </summary>
        private readonly IItemProjetVM _conteneurData;

        internal ConteneurCollaboratifClientDataVM(IItemProjetVM parent, T contenu) : base(contenu)
        {
            _conteneurData = parent;
        }

        public override string ToolTipCadenat
        {
            get
            {
                if (IsUtilised)
                {
                    // The in-use check wins over a block, and a null modifier gives an empty name.
                    return string.Format(Traduction.rs_LeModèleXPeutPasEtreModifieCarUtiliseY, _Contenu.Nom, _Modificateur?.NomUtilisateur);
                }
                else if (IsCollaborativelyBlocked())
                {
                    return string.Format(Traduction.rs_LeModeleXPeutPasEtreModifieCarUtiliseParYMaisPeutEtreUtilise, _Contenu.Nom, _Modificateur?.NomUtilisateur);
                }
                return Traduction.rs_ModeleVerrouilled;
            }

        }

        internal bool IsCollaborativelyBlocked()
        {
            return ObjetBinded.Collaboratif.IsBloqued;
        }

        protected override void SetIsUtilised(bool nouvelle)
        {
            base.SetIsUtilised(nouvelle);

            _conteneurData.MettreAJourVerrouillage();
        }

        internal void AddBlocker(MyKernel.BI.Classe.Jeton jeton)
        {
            ObjetBinded.Collaboratif.AddBloqueur(jeton);

            // The tooltip text depends on the blocked state just changed, so bound views must
            // re-read it.
            OnPropertyChanged(_ToolTipCadenatName);

            _conteneurData.MettreAJourVerrouillage();
        }

        internal void RemoveBlocker(MyKernel.BI.Classe.Jeton jeton)
        {
            ObjetBinded.Collaboratif.RemoveBloqueur(jeton);

            OnPropertyChanged(_ToolTipCadenatName);

            _conteneurData.MettreAJourVerrouillage();
        }
    }
}
