/*
 * Presents a user as a sender or recipient and adds an activity rule that fails with the
 * inactive-user message when the bound user is not active.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele
{
  public class ExpediteurDestinaireVM : UtilisateurVM
  {
    #region Fields
    private readonly RegleLambda regleIsActif;
    #endregion Fields

    #region Constructors
    internal ExpediteurDestinaireVM(Utilisateur expediteur) : base(expediteur)
    {
      // Both checks run once at construction, so the view shows the user's state at once.
      regleIsActif = new RegleLambda(() => new RetourAvecErreur(ObjetBinded.IsActif, Traduction.rs_UtilisateurEstInactif), EnumRegleIcone.Aucun);
      RegleIsActif.Verifier();
      Avertissements.Verifier();
    }
    #endregion Constructors

    #region Properties
    public RegleLambda RegleIsActif
    {
      get { return regleIsActif; }
    }
    #endregion Properties
  }
}
