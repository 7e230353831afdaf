using System.Collections.Generic;
using System.Linq;
using App.Views;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

/// <summary>The connection's values as they stand before the edit, which the undo puts back, and the CData parameters' comparison.</summary>
internal sealed partial class ConnexionEditUndoRedo
{
    internal ConnexionEditUndoRedo(ProjetDataDC projetData, ConnexionEditorVM connexionEditorVM, ConnexionItemVM connexionItemVM)
    {
        this.moProjetData = projetData;
        this.moConnexionEditorVM = connexionEditorVM;
        this.moConnexionItemVM = connexionItemVM;
        this.msDescription = connexionItemVM.ObjetBinded.Description;
        this.moTimeOut = connexionItemVM.ObjetBinded.TimeOut;
        if (connexionItemVM.ObjetBinded is ConnexionBaseDeDonnee connexion)
        {
            this.mbIsAliasChamp = connexion.IsAliasChamp;
            this.mbIsActualiserTablesAutomatiquement = connexion.IsActualiserTablesAutomatiquement;
            this.miDelaiApresFermeture = connexion.DelaiApresFermeture;
            this.meConnexionType = connexion.ConnexionType;
            this.meCasseChampsTables = connexion.CasseChampsTables;
            this.mcSyntaxeSQL = new Dictionary<EnumSyntaxeSQL, string>(connexion.SyntaxeSQL);
            this.mlBaseDeDonnees = connexion.BaseDeDonnees.ToList();
        }
    }

    /// <summary>A CData parameter added, removed or moved in the editor against the stored list.</summary>
    private bool IsListeParametreModifiee(IEnumerable<ParametreSupplementaireCDataVM> parametresVM, List<ParametreSupplementaireCData> parametres)
        => !parametresVM.Select(p => p.ObjetBinded).SequenceEqual(parametres);
}
