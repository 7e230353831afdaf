using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;

internal sealed partial class ModifierDestinatairesUndoRedo
{
    private sealed partial class DestinatairesCache
    {
        internal UtilisateurBaseHeritage GetUtilisateurBaseHeritage(IDestinataireDiffusion destinataire) => destinataire.UtilisateurBaseHeritage;

        /// <summary>
        /// The job's rules depend on its recipients: each is checked again after a change and
        /// after its undoing.
        /// </summary>
        internal void TraiterRegleDo(RegleBase regle) => regle.Verifier();

        internal void TraiterRegleUndo(RegleBase regle) => regle.Verifier();
    }

    private sealed partial class GroupeHolder
    {
        /// <summary>
        /// The recipient is the same group as the one selected.
        /// </summary>
        internal bool EstMemeGroupe(UtilisateurBaseHeritage destinataire) =>
            destinataire.UtilisateurBase is UtilisateurGroupe autre && autre.Identifiant == groupe.Identifiant;
    }
}
