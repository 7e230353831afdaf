/*
 * Creates a project on the remote side through a ServiceAuthentificationClient, and checks a
 * proposed project name. Creer initializes the client and passes any non-Ok initialization result
 * to the optional callback. It stops only on Plantage; otherwise it asks the service to create the
 * project. The client is disposed when the using block ends. VerifierNom runs its checks in a
 * fixed order and returns the first failure with a translated message.
 */
using System.Linq;
using MyCore.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Authentification;
using MyTranslation.FW;

namespace MyData.BI.Helper
{
    public static class CreerProjetHelper
    {
        public static IRetourAvecErreur Creer(ConfigurationServeur config, EnumProduit produit, System.Action<RetourAvecErreurEtWarning> actionSiErreurInit, string nomProjet,int idCompte, InfoUserLicenceDTO infosCreateur)
        {
            using (ServiceAuthentificationClient HACKproxy = new ServiceAuthentificationClient(config, produit))
            {
                RetourAvecErreurEtWarning retourInit = HACKproxy.Initialiser(true);

                if (retourInit.Resultat != EnumRetour.Ok)
                {
                    actionSiErreurInit?.Invoke(retourInit);
                    // Non-Ok results other than Plantage are only reported to the callback, and
                    // creation still goes ahead.
                    if (retourInit.Resultat == EnumRetour.Plantage)
                    {
                        return retourInit.ToRetourAvecErreur();
                    }
                }

                RetourAvecErreur creerEnDistant = HACKproxy.CreerProjetDistantNew(nomProjet, idCompte, infosCreateur);
                if (!creerEnDistant.IsOperationReussie)
                {
                    return creerEnDistant;
                }
            }

            // Reached only when remote creation succeeded, after the client has been disposed.
            return RetourAvecErreur.OperationReussie;
        }

        public static RetourAvecErreur VerifierNom(string nom)
        {
            // Null, empty and whitespace-only names such as "   " are all rejected here.
            if (string.IsNullOrEmpty(nom) || nom.Trim().Length == 0)
            {
                return new RetourAvecErreur(false, Traduction.rs_VeuillezSpecifierNomProjet);
            }

            if (nom.IndexOfAny(PathHelper.GetInvalidFileNameChars()) >= 0)
            {
                // The message lists the invalid characters except the double quote.
                return new RetourAvecErreur(false, string.Format(Traduction.rs_NomDeFichierInvalide, nom,
                    PathHelper.GetInvalidFileNameChars().Where(x => x != '"').ConcatenerStruct(", ")));
            }

            // Names are compared with IsInIgnoreCase against FileHelper.ListNomFichiersInterdits,
            // and the message lists that whole list.
            if (nom.IsInIgnoreCase(FileHelper.ListNomFichiersInterdits))
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_NomDeFichierInterdit, nom,
                    FileHelper.ListNomFichiersInterdits.Concatener(", ")));
            }

            if (!RegexHelper.IsNomProjetValide(nom))
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_Nom0InvalideNeDoitPasContenirDeSymbolesOuCaracteresSpeciaux, nom));
            }

            return RetourAvecErreur.OperationReussie;
        }
    }
}
