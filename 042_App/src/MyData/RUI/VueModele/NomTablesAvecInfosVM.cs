/*
 * Holds a selectable table entry shown by its name, with a list of database names and a total
 * database count. It derives a translated summary label, an availability flag and an "everywhere"
 * flag from these. A lazily created command shows a message box that lists the databases.
 */
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyTranslation.FW;
using Environment = System.Environment;

namespace MyData.RUI.VueModele;

public sealed class NomTablesAvecInfosVM : NommableValeurVM<ItemTable> {
    private readonly int _nombreTotalBases;
    private readonly List<string> _basesDonnees;
    private ICommand? _showInfosCommand;

    internal NomTablesAvecInfosVM(ItemTable table, List<string> basesDonnees, int nombreTotalBases, ISelecteur selecteur) : base(table, static delegate(ItemTable table) { return table.Nom; }, selecteur) {
        _nombreTotalBases = nombreTotalBases;
        // A null list becomes an empty one, so Count and Any never fail: LibelleInfos then shows 0
        // and IsInfosDisponible is false.
        _basesDonnees = basesDonnees ?? new List<string>();
    }

    /// <summary>
    /// Builds the wrapped ItemTable from the bare name, passing null and false for its other
    /// arguments.
    /// </summary>
    internal NomTablesAvecInfosVM(string nomTable, List<string> basesDonnees, int nombreTotalBases, ISelecteur selecteur) : base(new ItemTable(nomTable, null, false), static delegate(ItemTable table) { return table.Nom; }, selecteur) {
        _nombreTotalBases = nombreTotalBases;
        _basesDonnees = basesDonnees ?? new List<string>();
    }

    /// <summary>
    /// The arguments are the list count, an "s" suffix when the count exceeds one, and the total.
    /// For 3 of 5 bases they are 3, "s", 5; for 1 of 5 they are 1, "", 5.
    /// </summary>
    public string LibelleInfos => string.Format(Traduction.rs_AbsenceDansXBasesSurYVoirDetail, _basesDonnees.Count, _basesDonnees.Count > 1L ? "s" : string.Empty, _nombreTotalBases);

    /// <summary>
    /// Created on first read, then the same instance is reused.
    /// </summary>
    public ICommand ShowInfosCommand => _showInfosCommand ?? (_showInfosCommand = new DelegateCommand(ShowInfos));

    private void ShowInfos() {
        // The names are joined with a comma, a newline and a tab, so each database appears on its
        // own indented line.
        string message = string.Format(Traduction.rs_ListeBasesDonneesDefinissantTableEtc, base.Valeur.Nom, EnumerableHelper.Concatener(_basesDonnees, "," + Environment.NewLine + "\t"));
        Prompt.ShowMessage(message, EnumCustomDialogIcons.Information, EnumBoutonsDialog.Ok, Traduction.rs_Table + ":" + base.Valeur.Nom);
    }

    public bool IsInfosDisponible => _basesDonnees.Any();

    /// <summary>
    /// True when the list length equals the total, including when both are zero; duplicate names
    /// count once each.
    /// </summary>
    public bool IsDefinitPartout => _basesDonnees.Count == _nombreTotalBases;
}
