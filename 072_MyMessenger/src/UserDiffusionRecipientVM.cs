/*
 * Recipient view model for a user in a diffusion: it keeps the inheritance wrapper it was built
 * from and passes the wrapped user to the sender/recipient base.
 */
using MyKernel.BI.Securite.Classe;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;

internal sealed class UserDiffusionRecipientVM : ExpediteurDestinaireVM, IDestinataireDiffusion, IUtilisateurBaseVM, INom, IRecherchable
{
    #region Fields

    private readonly UtilisateurBaseHeritage _UtilisateurBaseHeritage;

    #endregion Fields

    #region Constructeurs

    /// <summary>
    /// The cast requires UtilisateurBase to be a Utilisateur; any other type throws
    /// InvalidCastException before the field is set.
    /// </summary>
    public UserDiffusionRecipientVM(UtilisateurBaseHeritage utilisateurBaseHeritage) : base((Utilisateur)utilisateurBaseHeritage.UtilisateurBase)
    {
        _UtilisateurBaseHeritage = utilisateurBaseHeritage;
    }

    #endregion Constructeurs

    #region Propriétés

    public UtilisateurBaseHeritage UtilisateurBaseHeritage => _UtilisateurBaseHeritage;

    #endregion Propriétés

}
