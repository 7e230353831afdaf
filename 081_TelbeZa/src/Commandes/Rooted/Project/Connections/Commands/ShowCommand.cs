/*
 * Implements "project connections show". It checks project authentication, opens the project
 * persistence and loads the project. It then finds a database connection by its complete name and
 * prints its type and every database's parameters, with password values masked. Once
 * initialisation succeeds, the try/finally makes Deconnecter run on every return path inside it,
 * including the early error returns. Exit codes are 301 when authentication fails, 500 for other
 * failures and 0 on success.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Service.Persistance;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Connections.Commands;

/// <summary>
/// Commande : telbeZa project Connections show --completeName DTW-MySys
/// </summary>
internal static class ShowCommand
{
    /// <summary>
    /// Option : --completeName
    /// </summary>
    private static readonly Option<string> _OptNom = new Option<string>("--completeName",
                                     ()=> "Datawarehouse",
                                     Traduction.rs_cli_NomCompletConnexion)
    {
        IsRequired = false
    };

    /// <summary>
    /// Defini la commande
    /// </summary>
    /// <param name="parent"></param>
    public static void Generer(Command parent)
    {
        Command command = new Command("show", Traduction.rs_cli_AfficherProprietesConnexion);
        command.AddOption(_OptNom);

        command.SetHandler(Appliquer);

        parent.AddCommand(command);
    }

    /// <summary>
    /// Applique la commande
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    static Task<int> Appliquer(InvocationContext context)
    {
        // The null-coalescing keeps nomBDD non-null for the comparison below; with the option's
        // default it holds "Datawarehouse" unless a name was typed.
        string nomBDD = context.ParseResult.GetValueForOption(_OptNom) ?? "";

        var verification = Helper.VerifierAuthentificationProjet();
        if (!verification.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(verification);
            // A failed authentication returns 301, unlike the 500 used by every later failure, so
            // the two cases can be told apart by exit code.
            return Task.FromResult<int>(301);
        }
        var infoconnexion = verification.Retour.authent;
        var compte = verification.Retour.infoCompte;

        var configServeur = Helper.CreerConfigurationServeur(infoconnexion);
        var persistanceProjet = FabriquePersistanceProjet.Creer(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa, configServeur, infoconnexion.Projet, compte);
        var retourInit = persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), infoconnexion.LoginProjet);
        // This return comes before the try, so a failed initialisation does not reach the
        // Deconnecter call in the finally.
        if (!retourInit.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourInit);
            return Task.FromResult<int>(500);
        }

        try
        {
            // The project instance must be created and assigned before ChargerProjet, which is
            // passed that same instance; the connection tree enumerated below is read from it.
            persistanceProjet.Projet = MyCore.FW.Classe.Fabrique<MyIdentity.BI.MyEditeur.MyEnum.EnumProduit, Projet>.Fabriquer(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa);
            var persis = (MyData.BI.Persistance.Classe.PersistanceMySystemClientLectureEcriture)persistanceProjet.GetPersistance();
            //on charge le projet
            persis.ChargerProjet(persistanceProjet.Projet, true);

            //on selectionne la connexion a ouvrir
            var connexion = persistanceProjet.Projet.EnumererArbreConnexionBaseDeDonnee()
                                      .FirstOrDefault(c => c.NomComplet.Equals(nomBDD, StringComparison.OrdinalIgnoreCase));

            // The lookup is case-insensitive and keeps the first match, so --completeName
            // dtw-mysys finds "DTW-MySys". When nothing matches, the formatted not-found message
            // names the value searched for.
            if (connexion == null)
            {
                Prompt.ShowRetourAvecErreur(new MyException.FW.Classe.RetourAvecErreur(false, String.Format(Traduction.rs_LaConnexion0NonTrouved, nomBDD)));
                return Task.FromResult<int>(500);
            }

            // The connection is loaded before its BaseDeDonnees are read for display; a failed
            // load stops with 500, and the finally still disconnects.
            var retourConnexion = persis.ChargerConnexion(connexion, false);
            if (!retourConnexion.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourConnexion);
                return Task.FromResult<int>(500);
            }

            //************************************************
            //*   Affichage des parametres
            //************************************************
            Prompt.ShowInformation(Traduction.rs_TypeDeConnexion + " : " + MyDatabase.Interface.MyEnum.EnumConnexionHelper.GetLibelle(connexion.ConnexionType));

            // Null entries in BaseDeDonnees are skipped rather than printed.
            foreach (var bdd in connexion.BaseDeDonnees.Where(b => b != null))
            {
                Prompt.ShowInformation(String.Format(Traduction.rs_BaseDeDonnees + " : {0}", bdd.Nom));

                foreach (var p in bdd.ReadOnlyParametre)
                {
                    // Keys recognised by either password helper print as the key followed by
                    // "=****". Every other parameter prints as key=value, indented by two spaces
                    // under its database name.
                    if (MyDatabase.Interface.Helper.ParametreBaseDeDonneeHelper.IsParametrePassword(p.Key) ||
                        MyDatabase.Interface.Helper.ParametreBaseDeDonneeHelper.IsParametreSimplePassword(p.Key))
                    {
                        Prompt.ShowInformation(String.Format("  {0}={1}", p.Key, "****"));
                    }
                    else
                    {
                        Prompt.ShowInformation(String.Format("  {0}={1}", p.Key, p.Value));
                    }
                }
            }

            return Task.FromResult<int>(0);
        }
        finally
        {
            //on se déconnecte du projet
            persistanceProjet.Deconnecter(true);
        }
    }
}
