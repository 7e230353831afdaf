using MyBuilder.RUI;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using System;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Threading.Tasks;

/// <summary>
/// Commande affichant le produit, avec ouverture éventuelle d'un projet ou d'un rapport
/// </summary>
internal sealed partial class ShowProductCommand : CommandBase
{
    /// <summary>
    /// L'événement à brancher sur l'affichage de la fenêtre principale
    /// </summary>
    private readonly EventHandler _initEvenement;

    /// <summary>
    /// Dit si l'événement d'initialisation doit être branché
    /// </summary>
    private readonly bool _bindingInitialiserEvenement;

    /// <summary>
    /// Le paramètre du fichier source
    /// </summary>
    private readonly Option<string> _sourceParametre;

    /// <summary>
    /// Le paramètre de la requête
    /// </summary>
    private readonly Option<string> _requeteParametre;

    /// <summary>
    /// Le paramètre de l'index du modèle
    /// </summary>
    private readonly Option<int?> _indexModeleParametre;

    /// <summary>
    /// Le paramètre du rapport
    /// </summary>
    private readonly Option<string> _rapportParametre;

    /// <summary>
    /// Le paramètre du format d'export
    /// </summary>
    private readonly Option<string> _formatExportParametre;

    /// <summary>
    /// Le paramètre du dossier d'export
    /// </summary>
    private readonly Option<string> _cheminDossierExportParametre;

    #region Invocation
    /// <summary>
    /// Exécute la commande
    /// </summary>
    /// <param name="context">Le contexte d'invocation</param>
    protected override async Task Appliquer(InvocationContext context)
    {
        string fichierP = context.ParseResult.GetValueForOption(_sourceParametre) ?? string.Empty;

        // A source file takes precedence: the project is opened and every other option is ignored.
        if (string.IsNullOrEmpty(fichierP) == false)
        {
            RetourAvecErreur retour = await AppHelper.OuvrirProjetAsync(fichierP);
            if (retour.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(retour);
            }

            return;
        }


        // The init handler is attached before the product is shown, so it can catch the first
        // ContentRendered.
        if (_bindingInitialiserEvenement)
        {
            //Dans le cas contraire intialiser l'événement
            if (AppHelper.MainApplication.MainWindow == null)
            {
                // Without a main window the handler has nowhere to attach, so a syntax error is
                // shown and nothing opens.
                Prompt.ShowMessage(Wording.GetWording(WORDINGRUI.TECHNIQUE_SYNTAXE_PARAMETRE), EnumCustomDialogIcons.ERREUR);

                return;
            }
            else
            {
                AppHelper.MainApplication.MainWindow.ContentRendered += _initEvenement;
            }
        }

        AppHelper.ShowProduit();

        string nomRequete = context.ParseResult.GetValueForOption(_requeteParametre) ?? string.Empty;
        // -1 means no model index was given.
        int index = context.ParseResult.GetValueForOption(_indexModeleParametre) ?? -1;
        string cheminRapport = context.ParseResult.GetValueForOption(_rapportParametre) ?? string.Empty;
        string formatExport = context.ParseResult.GetValueForOption(_formatExportParametre) ?? string.Empty;
        string cheminDossier = context.ParseResult.GetValueForOption(_cheminDossierExportParametre) ?? string.Empty;

        // A query name and a report path are both required to run anything; otherwise the product
        // is only shown.
        if (string.IsNullOrEmpty(nomRequete) || string.IsNullOrEmpty(cheminRapport))
        {
            return;
        }

        // With an export folder the report is exported there; without one it is run and opened
        // interactively.
        if (string.IsNullOrEmpty(cheminDossier) == false)
        {
            RetourAvecErreur retour = await AppHelper.MettreAJourCommentaireAsync(nomRequete, index, formatExport, cheminRapport, cheminDossier);
            if (retour.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(retour);
            }
        }
        else
        {
            // Errors are shown to the user, not thrown, so invocation always completes normally.
            RetourAvecErreur retour = await AppHelper.ExecuterOuvertureAsync(nomRequete, index, formatExport, cheminRapport, true);
            if (retour.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(retour);
            }
        }
    }
    #endregion
}
