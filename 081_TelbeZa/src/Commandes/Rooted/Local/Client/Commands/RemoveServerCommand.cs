using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.CommandLine.Parsing;

namespace TelbeZa.Commandes.Rooted.Local.Client.Commands
{
    #region Classes

    /// <summary>
    /// Commande permettant de dé-référencer un serveur de projets.
    /// </summary>
    internal static class RemoveServerCommand
    {
        #region Champs privés statiques

        /// <summary>
        /// Option CLI permettant de spécifier le serveur à dé-référencer.
        /// </summary>
        private static readonly Option<string> _OptServeur;

        /// <summary>
        /// Argument CLI permettant de spécifier le serveur à dé-référencer.
        /// </summary>
        private static readonly Argument<string> _ArgServeur;

        #endregion Champs privés statiques

        #region Constructeurs de la classe

        /// <summary>
        /// Initialise les options utilisées par la commande de dé-référencement.
        /// </summary>
        static RemoveServerCommand()
        {
            _OptServeur = new Option<string>(
                name: "--host",
                getDefaultValue: () => "",
                description: Traduction.rs_cli_NomOuAdresseServeur)
            {
                IsRequired = false
            };

            _ArgServeur = new Argument<string>(
                name: "host",
                getDefaultValue: () => "",
                description: Traduction.rs_cli_NomOuAdresseServeur)
            {
                Arity = ArgumentArity.ZeroOrOne
            };
        }

        #endregion Constructeurs de la classe

        #region Fonctions des accesseurs

        /// <summary>
        /// Enregistre la commande dans la commande parente fournie.
        /// </summary>
        /// <param name="parent">Commande parente dans laquelle ajouter la commande.</param>
        public static void Generer(Command parent)
        {
            Command _ = new Command(
                name: "removeServer",
                description: Traduction.rs_RetirerServeurDeProjetDansProduitClient);

            _.AddOption(_OptServeur);
            _.AddArgument(_ArgServeur);

            _.AddValidator(Valider);
            _.SetHandler(Appliquer);
            parent.AddCommand(_);
        }

        #endregion Fonctions des accesseurs

        #region Fonctions privées statiques

        /// <summary>
        /// Valide les arguments fournis pour la commande.
        /// </summary>
        /// <param name="context">Résultat de l'analyse de la ligne de commande.</param>
        private static void Valider(CommandResult context)
        {
            String luArgNomServeur = context.GetValueForArgument(_ArgServeur);
            String luOptserveur = context.GetValueForOption(_OptServeur) ?? "";

            if (!string.IsNullOrEmpty(luArgNomServeur) &&
                !string.IsNullOrEmpty(luOptserveur) &&
                luOptserveur != luArgNomServeur)
            {
                context.ErrorMessage = Traduction.rs_cli_ServeurErreurArgOuOption;
            }
            else if (string.IsNullOrEmpty(luArgNomServeur) &&
                 string.IsNullOrEmpty(luOptserveur))
            {
                context.ErrorMessage = Traduction.rs_cli_VeuillezSelectServerADereferencer;
            }
        }

        /// <summary>
        /// Exécute la commande de dé-référencement avec les options fournies par la CLI.
        /// </summary>
        /// <param name="context">Contexte d'invocation contenant les valeurs des options.</param>
        /// <returns>Code de retour indiquant la réussite ou l'échec.</returns>
        private static Task<int> Appliquer(InvocationContext context)
        {
            String luArgNomServeur = context.ParseResult.GetValueForArgument(_ArgServeur);
            String luOptserveur = context.ParseResult.GetValueForOption(_OptServeur) ?? "";

            string nomServeur = !string.IsNullOrEmpty(luOptserveur) ? luOptserveur : luArgNomServeur;

            ManagerProjetAdministrator managerProjetServeurReference = new ManagerProjetAdministrator(true, EnumProduit.ClientTelbeZa);

            MyKernel.BI.BI.Classe.ServeurProjet? luServeurProjet = managerProjetServeurReference.ServeursProjets.FirstOrDefault(s => s.ConfigurationServeur.Serveur == nomServeur);

            if (luServeurProjet == null)
            {
                Prompt.ShowInformation(
                    string.Format(
                        Traduction.rs_ServeurXNonPresentListeServeurs,
                        nomServeur));
                return Task.FromResult(500);
            }

            managerProjetServeurReference.ServeursProjets.Remove(luServeurProjet);

            RetourAvecErreur luRetourEnregistrement = managerProjetServeurReference.EnregistrerServeursProjets();
            if (!luRetourEnregistrement.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(luRetourEnregistrement);
                return Task.FromResult(500);
            }

            Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
            return Task.FromResult(0);
        }
        #endregion Fonctions privées statiques
    }
    #endregion Classes
}
