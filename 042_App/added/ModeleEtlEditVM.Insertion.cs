using System;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;

/// <summary>
/// The insertion mode's filter and the REST parameters' formulas of the ETL properties dialog.
/// </summary>
internal sealed partial class ModeleEtlEditVM
{
    /// <summary>The insertion mode gets a filter of its own on the first selected model when it has none.</summary>
    private void FiltreModeInsertionCommandExecute() =>
        FiltreModeInsertion ??= new Filtre(m_ListModele.First().ObjetBinded, Guid.NewGuid().ToString("N"), null);

    /// <summary>The parameter's value is read as a formula of the model, so the connection string takes its result.</summary>
    internal void PreparerParametreSupplementaire(ParametreSupplementaireCData parametre)
    {
        Modele modele = m_ListModele.First().ObjetBinded;
        var retour = Interpreteur.Interpreter(parametre.Valeur, true, new ContainerGenerateurIdentifiantChamp(modele), modele, modele.GetProjet(), null, null);
        parametre.FormuleTelbeZa = retour.IsOperationReussie ? retour.Retour : null;
    }

    /// <summary>The destination chosen in the dialog.</summary>
    internal EnumDestinationType? SelectorPrincipal => NommableDestination?.Valeur;

    /// <summary>The datawarehouse's destination: the REST models' tables are read again only while the dialog keeps it.</summary>
    internal EnumDestinationType? SelectorPrincipalDW => EnumDestinationType.DW;
}
