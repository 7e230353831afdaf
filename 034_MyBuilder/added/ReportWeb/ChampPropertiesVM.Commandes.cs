using GalroVik.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;

internal sealed partial class ChampPropertiesVM
{
    /// <summary>
    /// The hyperlink's help: how the link text takes the values.
    /// </summary>
    private void ExecuteAfficherMessageLienHyperTexte()
    {
        Prompt.ShowInformation(Traduction.rs_LienHypertexteDetail);
    }

    /// <summary>
    /// The field takes back its source field's own name.
    /// </summary>
    private void ExecuteReinitialiserNomSourceCommand()
    {
        Nom = _champ.ChampSource.GetNomOriginal();
    }

    private bool CanExecuteReinitialiserNomSourceCommand() => _champ.ChampSource != null && Nom != _champ.ChampSource.GetNomOriginal();
}
