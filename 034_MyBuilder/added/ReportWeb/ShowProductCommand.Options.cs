using System;
using System.CommandLine;
using MyKernel.BI.Constants;
using MyKernel.RUI.Helper;

internal sealed partial class ShowProductCommand
{
    /// <summary>
    /// The open command: a project file, or a server, account, login and project, with the key of
    /// a comment whose reports are refreshed in place of opening the window.
    /// </summary>
    internal ShowProductCommand(EventHandler initEvenement, bool bindingInitialiserEvenement)
        : base(ConstantesLignesDeCommandeProduitsBE.Commandes.OPEN_COMMAND)
    {
        _initEvenement = initEvenement;
        _bindingInitialiserEvenement = bindingInitialiserEvenement;
        _sourceParametre = new Option<string>(ConstantesLignesDeCommandeProduitsBE.OptionsBuilder.FILE_OPTION);
        _requeteParametre = new Option<string>(ConstantesLignesDeCommandeProduitsBE.OptionsProjet.SERVER_OPTION);
        _indexModeleParametre = new Option<int?>(ConstantesLignesDeCommandeProduitsBE.OptionsProjet.ACCOUNT_OPTION);
        _formatExportParametre = new Option<string>(ConstantesLignesDeCommandeProduitsBE.OptionsProjet.LOGIN_OPTION);
        _rapportParametre = new Option<string>(ConstantesLignesDeCommandeProduitsBE.OptionsProjet.PROJECT_OPTION);
        _cheminDossierExportParametre = new Option<string>(ConstantesLignesDeCommandeProduitsBE.OptionsBuilder.ID_COMMENT_OPTION);
        foreach (Option option in new Option[] { _sourceParametre, _requeteParametre, _indexModeleParametre, _formatExportParametre, _rapportParametre, _cheminDossierExportParametre })
        {
            CommandBaseExtensions.AddOptionCaseInsensitive(MyCommande, option);
        }
    }
}
