/*
 * Answers per-project permission questions for a user with a RetourAvecErreur<bool>. Its success
 * flag says whether the check could run, and its value says whether the user is allowed.
 */
using VelmeRex.BI.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyServer.Service.Classe;
using MyTranslation.FW;
namespace MyServer.RPC.Helper
{
    public static partial class AutorisationProjetHelper
    {
        #region Product
        public static RetourAvecErreur<bool> CheckProductRights(ProjetServeur projet, EnumProduitsOptions produit, Utilisateur user)
        {
            bool isAble = projet.GestionUtilisateurs.CanUtilisateurUtiliserProduitOption(produit, user);
            // The result is marked successful even when isAble is false, because a refusal is an
            // answer and not an error.
            return new RetourAvecErreur<bool>(isAble, true);
        }
        #endregion

        #region Dashboard
        public static RetourAvecErreur<bool> CheckDashboardRight(ProjetServeur projet, string dashboardId, Utilisateur user)
        {
            Dashboard? myDash = ProjetPageHelper.EnumererDashboards(projet.Dashboards).FirstOrDefault(d => d.Identifiant == dashboardId);
            // An unknown dashboard id is the only failing case: the value and the success flag are
            // both false, and a translated message is attached.
            if (myDash == null)
            {
                return new RetourAvecErreur<bool>(
                    false, false, messageErreur: Traduction.rs_TableauDeBordIntrouvableVerifierDroits);
            }

            bool isAble = myDash.IsModifiable(projet.GestionUtilisateurs, user);

            return new RetourAvecErreur<bool>(isAble, true);
        }
        #endregion

    }
}
