using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

internal sealed partial class ModeleEtlEditVM
{
    private bool IsTypeDonneeRestSelectionne(ItemListeVM<EnumFormatDonneeREST> item) => item.Item == m_TypeDonneeREST;

    private bool IsTypePaginationSelectionne(ItemListeVM<EnumPaginationCData> item) => item.Item == m_TypePaginationCData;

    /// <summary>Adds an empty extra parameter to the REST model's connection string.</summary>
    private void AjouterParametreCommandExecute() => ParametreSupplementaire.Add(new ParametreSupplementaireCDataVM(new ParametreSupplementaireCData()));

    private void SupprimerParametreCommandExecute(ParametreSupplementaireCDataVM parametre) => ParametreSupplementaire.Remove(parametre);

    /// <summary>Adds an empty parameter to the REST model's custom pagination.</summary>
    private void AjouterParametrePaginationCommandExecute() => ParametrePaginationPersonnalise.Add(new ParametreSupplementaireCDataVM(new ParametreSupplementaireCData()));

    private void SupprimerParametrePaginationCommandExecute(ParametreSupplementaireCDataVM parametre) => ParametrePaginationPersonnalise.Remove(parametre);

    /// <summary>Copies the edited model's full name; with several models there is no single name to copy.</summary>
    private void CopierNomCompletCommandExecute() => System.Windows.Clipboard.SetText(m_ListModele.First().NomComplet);

    private bool CopierNomCompletCommandCanExecute() => !IsPlusieursModelesSelected;

    /// <summary>Removes the insertion mode's filter.</summary>
    private void SupprimerFiltreCommandExecute() => FiltreModeInsertion = null;

    /// <summary>
    /// The ETL table's SQL name proposed for a model: its name made unique among the other models' ETL tables of the
    /// project and cut to the datawarehouse's SQL name size.
    /// </summary>
    internal string GetNomTableSQLPAtern(string nom)
    {
        var projet = m_ObjetBinded.ObjetBinded;
        var modele = m_ListModele.First().ObjetBinded;
        var noms = projet.GetModeles().Where(m => m != modele).Select(m => m.ConfigurationETL?.GetNomTableSQL()).Where(n => !string.IsNullOrEmpty(n)).ToList();
        return GenerateurNomSQL.GenererNomSQL(nom, noms, projet.GetDatawarehouse().GetTailleNomSQL());
    }
}
