/*
 * Builds the view models behind a field-mapping screen. TableViewModel wraps one table and its
 * field view models, which all share a single-selection selector, so a selection in any table
 * updates each table's HasChampSelected. ChampDestinationMappingWindow builds a grid with one row
 * per replaceable destination field and one column per query. Each cell shows the source field
 * reachable in that query, either directly or through the model's virtual links.
 * ChampDestinationSelectionWindow lets the user pick one destination field and closes with a true
 * or false result, DateRangeOption turns a period kind into a label and a start date, and
 * TableItemViewModel is a searchable explorer entry.
 */
using System.Linq;

namespace App.Views {
/// <summary>
/// Table node in a tree of fields; its children are the field view models held in Champs, which
/// Liste also exposes.
/// </summary>
internal sealed class TableViewModel : MyKernel.RUI.VueModele.SelectedBaseVM<MyKernel.BI.BI.Classe.Table>, GalroVik.RUI.Composant.Interface.IElementBringIntoView, MyData.RUI.VueModele.Interface.ITableVM, MyKernel.RUI.VueModele.Interface.IVueModeleBase<MyKernel.BI.BI.Classe.Table>, System.ComponentModel.INotifyPropertyChanged, GalroVik.RUI.VueModele.Interface.IMyGroupeVM, GalroVik.RUI.VueModele.Interface.IMyCompositeVM, GalroVik.FW.Interface.IMyComposite, GalroVik.RUI.VueModele.Interface.IOuvrable, GalroVik.FW.Interface.IMyGroupe {
/// <summary>
/// Evaluated on every read of IsEnabled and never cached, so the UI only refreshes when
/// RaiseIsEnabledChanged is called.
/// </summary>
private readonly global::System.Func<global::MyKernel.BI.BI.Classe.Table, bool> isEnabledPredicate;
/// <summary>
/// Single-selection selector shared with every field view model built here and, through the
/// constructor argument, possibly with other tables.
/// </summary>
private readonly global::MyKernel.RUI.VueModele.SelecteurUnique<global::MyData.RUI.VueModele.ChampBaseTableBaseVM> selecteurChamps;
private static readonly global::System.String HasChampSelectedPropertyName;
private readonly global::MyKernel.RUI.VueModele.ObservableCollectionAddRange<global::MyData.RUI.VueModele.ChampBaseTableBaseVM> champs;
private static readonly global::System.String IsEnabledPropertyName;
private global::GalroVik.RUI.Composant.Interface.IElementBringIntoView elementIntoView;
private static readonly global::System.String ElementIntoViewPropertyName;
/// <summary>
/// Needs selecteurChamps assigned before GetSelecteur is used, which is why it is set before the
/// event subscription and the field loop.
/// </summary>
internal TableViewModel(global::MyKernel.BI.BI.Classe.Modele modele, global::MyKernel.BI.BI.Classe.Table table, global::MyKernel.RUI.VueModele.SelecteurUnique<global::MyData.RUI.VueModele.ChampBaseTableBaseVM> selecteurChamps, global::GalroVik.RUI.VueModele.Interface.ISelecteur selecteur, global::System.Func<global::MyKernel.BI.BI.Classe.Table, bool> isEnabledPredicate) : base(table, selecteur) {
this.isEnabledPredicate = isEnabledPredicate;
this.selecteurChamps = selecteurChamps;
// Any selection change in the shared selector, including one in another table, makes this table
// re-announce HasChampSelected.
GetSelecteur().SelectionChanged += new global::System.EventHandler<global::MyKernel.RUI.VueModele.SelectionEventArgs>(OnSelectionChanged);
global::System.Collections.Generic.List<global::MyData.RUI.VueModele.ChampBaseTableBaseVM> champVMs = new global::System.Collections.Generic.List<global::MyData.RUI.VueModele.ChampBaseTableBaseVM>();
MyData.RUI.VueModele.ChampBaseTableBaseVM champVM;
foreach (global::MyKernel.BI.BI.Classe.ChampBase champ in base.ObjetBinded.Champs) {
// Each field gets this table as parent and no group, so these are the top-level entries; nested
// fields are created by the factory itself.
champVM = global::MyData.RUI.VueModele.ChampTableFilters.CreateChampVM(modele, champ, this, default(global::MyData.RUI.VueModele.ChampGroupeTableVM), GetSelecteur());
champVMs.Add(champVM);
}
champs = new global::MyKernel.RUI.VueModele.ObservableCollectionAddRange<global::MyData.RUI.VueModele.ChampBaseTableBaseVM>(champVMs);
// Groups start expanded so their nested fields are visible as soon as the table is shown.
foreach (global::MyData.RUI.VueModele.ChampGroupeTableVM groupe in global::System.Linq.Enumerable.OfType<global::MyData.RUI.VueModele.ChampGroupeTableVM>(Champs)) {
groupe.IsOuvert = true;
}
}
/// <summary>
/// Property names are resolved once from expressions, so the strings passed to OnPropertyChanged
/// follow any rename of the properties.
/// </summary>
static TableViewModel() {
HasChampSelectedPropertyName = MyCore.FW.Helper.ReflexionHelper<TableViewModel>.GetNomMembreAvecAjout(t => t.HasChampSelected);
IsEnabledPropertyName = MyCore.FW.Helper.ReflexionHelper<TableViewModel>.GetNomMembreAvecAjout(t => t.IsEnabled);
ElementIntoViewPropertyName = MyCore.FW.Helper.ReflexionHelper<TableViewModel>.GetNomMembreAvecAjout(t => t.ElementIntoView);
}
internal global::MyKernel.RUI.VueModele.SelecteurUnique<global::MyData.RUI.VueModele.ChampBaseTableBaseVM> GetSelecteur() {
return selecteurChamps;
}
private void OnSelectionChanged(global::System.Object sender, global::MyKernel.RUI.VueModele.SelectionEventArgs args) {
OnPropertyChanged(HasChampSelectedPropertyName);
}
public System.Boolean HasChampSelected {
get {
// Recomputed on each read from the sequence ChampTableFilters.CreateChampVM derives from Champs
// with false; true as soon as one element is selected, false when none is or the sequence is
// empty.
return global::System.Linq.Enumerable.Any<global::MyData.RUI.VueModele.ChampBaseTableBaseVM>(global::MyData.RUI.VueModele.ChampTableFilters.CreateChampVM(Champs, false), 
static t => {
return t.IsSelected;
});
}
}
public System.String Nom {
get {
return base.ObjetBinded.Nom;
}
}
public System.String Alias {
get {
return base.ObjetBinded.Alias;
}
}
public global::MyKernel.RUI.VueModele.ObservableCollectionAddRange<global::MyData.RUI.VueModele.ChampBaseTableBaseVM> Champs {
get {
return champs;
}
}
public global::System.Windows.Input.ICommand VoirValeurChampCommand => default(global::System.Windows.Input.ICommand);
public global::System.Windows.Input.ICommand ChampDoubleClickCommand => default(global::System.Windows.Input.ICommand);
/// <summary>
/// Reads the predicate live against the bound table, so its value can change without any
/// notification of its own.
/// </summary>
public override System.Boolean IsEnabled {
get {
return isEnabledPredicate.Invoke(base.ObjetBinded);
}
}
/// <summary>
/// Callers must invoke this after anything the predicate depends on changes, otherwise bindings
/// keep the old IsEnabled value.
/// </summary>
internal void RaiseIsEnabledChanged() {
OnPropertyChanged(IsEnabledPropertyName);
}
global::GalroVik.RUI.Composant.Interface.IElementBringIntoView global::GalroVik.RUI.Composant.Interface.IElementBringIntoView.ParentBringIntoView => default(global::GalroVik.RUI.Composant.Interface.IElementBringIntoView);

/// <summary>
/// Maps the bring-into-view expansion request onto IsOuvert so the table opens when one of its
/// fields must be shown.
/// </summary>
System.Boolean global::GalroVik.RUI.Composant.Interface.IElementBringIntoView.IsExpanded { set {
IsOuvert = value;
} }
public global::GalroVik.RUI.Composant.Interface.IElementBringIntoView ElementIntoView {
get {
return elementIntoView;
} 
// Notification is raised on every set, even when the same element is assigned again.
set {
elementIntoView = value;
OnPropertyChanged(ElementIntoViewPropertyName);
}
}
public global::GalroVik.FW.Interface.IMyGroupe Parent => default(global::GalroVik.FW.Interface.IMyGroupe);
public global::System.Collections.IList Liste => Champs;
}
internal sealed partial class ChampDestinationMappingWindow : global::GalroVik.RUI.Vue.Fenetres.FormVM {
private readonly global::MyData.RUI.VueModele.ConstructionModeleVM constructionModele;
private readonly global::MyKernel.RUI.VueModele.MyObservableCollectionSimple<ChampNameContext> champsAvecRequete;
private global::System.Windows.Input.ICommand fermerCommand;
/// <summary>
/// InitializeComponent must run first because AjouterColonnesRequetes adds columns to
/// champsDataGrid.
/// </summary>
public ChampDestinationMappingWindow(global::MyData.RUI.VueModele.ConstructionModeleVM constructionModele) {
InitializeComponent();
this.constructionModele = constructionModele;
global::System.Collections.Generic.List<ChampNameContext> lignes = new global::System.Collections.Generic.List<ChampNameContext>();
// Flattens the destination field tree and keeps only replaceable ChampDestinationVM entries; each
// becomes one grid row.
foreach (global::MyData.RUI.VueModele.ChampDestinationVM champDestination in MyKernel.RUI.VueModele.Interface.ChampVMHelper.EnumererArbreChamp<global::MyData.RUI.VueModele.ChampBaseDestinationBaseVM>(this.constructionModele.ChampsDestinations).OfType<global::MyData.RUI.VueModele.ChampDestinationVM>().Where(
static c => {
return c.IsReplacable;
}).ToList()) {
// One entry per query, in the order of Requetes, so entry i lines up with column i; entries are
// null where the query has no match, e.g. three queries matching only the first and last give
// [field, null, field].
global::System.Collections.Generic.List<global::MyKernel.BI.BI.Classe.Champ> champsSources = this.constructionModele.Requetes.Select(
requete => {
return TrouverChampSource(champDestination, requete, this.constructionModele);
}).ToList();
lignes.Add(new ChampNameContext {
ChampDestination = champDestination,
NommableChamps = new global::MyKernel.RUI.VueModele.MyObservableCollectionSimple<global::MyKernel.RUI.VueModele.NommableChampVM>(champsSources.Select(
static c => {
// The name selector uses a null-conditional, so a null entry shows as an empty cell instead of
// throwing.
return new global::MyKernel.RUI.VueModele.NommableChampVM(c, static champ => champ?.Nom, null);
}))
});
}
// Rows are final before the columns are created, and the column count equals the query count so
// every binding index has an entry.
champsAvecRequete = new global::MyKernel.RUI.VueModele.MyObservableCollectionSimple<ChampNameContext>(lignes);
AjouterColonnesRequetes();
}
public override System.String NomUniquePourSizeForm => StringDecoder.GetText(-1034681984);
/// <summary>
/// Reads ChampSource without a null check, so every replaceable destination field is expected to
/// have a source field.
/// </summary>
private static global::MyKernel.BI.BI.Classe.Champ TrouverChampSource(global::MyData.RUI.VueModele.ChampDestinationVM champDestination, global::MyData.RUI.VueModele.RequeteVM requete, global::MyData.RUI.VueModele.ConstructionModeleVM constructionModele) {
global::MyKernel.BI.BI.Classe.Champ champSource = champDestination.ObjetBinded.ChampSource;
MyKernel.BI.BI.Classe.Table tableLiee;
global::MyKernel.BI.BI.Classe.Table tableSource = champSource.Owner as global::MyKernel.BI.BI.Classe.Table;
// A source field owned directly by a table of this query is returned as is.
if (tableSource != null && requete.ObjetBinded.Tables.Contains(tableSource)) return champSource;
// Otherwise its linked fields are searched and the first
// one whose table belongs to this query is returned, else null, so a query without a match yields
// an empty cell in that column.
foreach (global::MyKernel.BI.BI.Classe.Champ champLie in global::System.Linq.Enumerable.Distinct<global::MyKernel.BI.BI.Classe.Champ>(GetChampsLies(constructionModele.ObjetBinded, champSource))) {
tableLiee = champLie.Owner as global::MyKernel.BI.BI.Classe.Table;
// A linked field only counts when its owner is a table that belongs to this query.
if (tableLiee != null && requete.ObjetBinded.Tables.Contains(tableLiee)) return champLie;
}
return null;
}
/// <summary>
/// Returns the transitive closure of a field through the model's virtual links; the set starts with
/// the field itself, so the result is never empty.
/// </summary>
private static global::System.Collections.Generic.IEnumerable<global::MyKernel.BI.BI.Classe.Champ> GetChampsLies(global::MyKernel.BI.BI.Classe.Modele modele, global::MyKernel.BI.BI.Classe.Champ champ) {
global::System.Collections.Generic.HashSet<global::MyKernel.BI.BI.Classe.Champ> champsLies = new global::System.Collections.Generic.HashSet<global::MyKernel.BI.BI.Classe.Champ>() {champ};
System.Boolean trouve;
global::MyKernel.BI.BI.Classe.Champ champAssocie;
global::System.Collections.Generic.HashSet<global::MyKernel.BI.BI.Classe.Jointure> jointuresUtilisees;
global::System.Collections.Generic.List<global::MyKernel.BI.BI.Classe.Jointure> liensVirtuels = modele.LiensVirtuels;
jointuresUtilisees = new global::System.Collections.Generic.HashSet<global::MyKernel.BI.BI.Classe.Jointure>();
trouve = true;
// Repeats full passes until one adds nothing; the set only grows and the fields are finite, so the
// loop ends.
while (trouve) {
trouve = false;
// Joins that already contributed a field are skipped in later passes.
foreach (global::MyKernel.BI.BI.Classe.Jointure jointure in global::System.Linq.Enumerable.Except<global::MyKernel.BI.BI.Classe.Jointure>(liensVirtuels, jointuresUtilisees)) {
// Iterates a snapshot because adding to the HashSet while enumerating it would throw; fields added
// earlier in the pass are seen by later joins of the same pass.
foreach (global::MyKernel.BI.BI.Classe.Champ lie in champsLies.ToList()) {
champAssocie = jointure.GetChampAssocied(lie) as global::MyKernel.BI.BI.Classe.Champ;
// The membership test is what prevents re-adding known fields and keeps cycles among links from
// looping forever.
if (champAssocie != null && champsLies.Contains(champAssocie) == false) {
trouve = true;
champsLies.Add(champAssocie);
jointuresUtilisees.Add(jointure);
}
}
}
}
return champsLies;
}
public global::MyKernel.RUI.VueModele.MyObservableCollectionSimple<ChampNameContext> ChampsAvecRequete {
get {
return champsAvecRequete;
}
}
public System.Windows.Input.ICommand FermerCommand {
get {
// Created on first access and then reused, so bindings always get the same command instance.
return fermerCommand ??= new global::GalroVik.RUI.VueModele.DelegateCommand(Fermer);
}
}
private void Fermer() {
Close();
}
private void AjouterColonnesRequetes() {
for (System.Int32 index = 0; index < constructionModele.Requetes.Count; index++) {
global::System.Collections.ObjectModel.ObservableCollection<global::System.Windows.Controls.DataGridColumn> colonnes = champsDataGrid.Columns;
global::System.Windows.Controls.DataGridTextColumn colonne = new global::System.Windows.Controls.DataGridTextColumn();
// Column header is the query name; column order follows Requetes, matching the row entry order.
colonne.Header = constructionModele.Requetes[index].Nom;
colonne.CanUserSort = true;
colonne.IsReadOnly = true;
// Path is composed from ChampNameContext.defaultText, text from StringDecoder.GetText and the loop
// index, so each column binds to the row entry of its own query.
System.String chemin = $"{ChampNameContext.defaultText}{StringDecoder.GetText(-1034682269)}{index}{StringDecoder.GetText(-1034651377)}";
colonne.Binding = new global::System.Windows.Data.Binding(chemin) {Converter = KnownInstances.DefaultFormat};
// FindResource throws if the key is missing; a resource that is not a Style yields null and leaves
// the default style.
colonne.ElementStyle = FindResource(StringDecoder.GetText(-1034681940)) as global::System.Windows.Style;
colonnes.Add(colonne);
}
}
}
internal sealed partial class ChampDestinationSelectionWindow : GalroVik.RUI.Vue.Fenetres.FormVM {
private readonly System.String titre;
private readonly System.String description;
private readonly global::MyKernel.RUI.VueModele.SelecteurUnique<global::MyKernel.RUI.VueModele.SelectedChampBaseVM> selecteurChamp;
private readonly global::System.Collections.ObjectModel.ObservableCollection<global::MyKernel.RUI.VueModele.SelectedChampBaseVM> champsDestinations;
private global::System.Windows.Input.ICommand okCommand;
private global::System.Windows.Input.ICommand annulerCommand;
public ChampDestinationSelectionWindow(global::MyKernel.BI.BI.Classe.Modele modele, System.String titre, System.String description) {
this.titre = titre;
this.description = description;
// Titre and Description are assigned before InitializeComponent, so they already hold values when
// the view is built.
InitializeComponent();
selecteurChamp = new global::MyKernel.RUI.VueModele.SelecteurUnique<global::MyKernel.RUI.VueModele.SelectedChampBaseVM>(string.Empty);
// The converted entries share SelecteurChamp, so at most one destination field is selected at a
// time.
champsDestinations = MyKernel.RUI.VueModele.Helper.SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(modele.ChampDestinations, SelecteurChamp, null, null);
}
public override System.String NomUniquePourSizeForm => StringDecoder.GetText(-1034653391);
public System.String Titre => titre;
public System.String Description => description;
public global::MyKernel.RUI.VueModele.SelecteurUnique<global::MyKernel.RUI.VueModele.SelectedChampBaseVM> SelecteurChamp {
get {
return selecteurChamp;
}
}
public global::System.Collections.ObjectModel.ObservableCollection<global::MyKernel.RUI.VueModele.SelectedChampBaseVM> ChampsDestinations {
get {
return champsDestinations;
}
}
public System.Windows.Input.ICommand OkCommand {
get {
// The command stays disabled while PeutValider returns false.
return okCommand ??= new global::GalroVik.RUI.VueModele.DelegateCommand(Valider, PeutValider);
}
}
private System.Boolean PeutValider() {
// Only a SelectedChampVM allows validation; no selection or any other SelectedChampBaseVM subtype
// keeps OK disabled.
return SelecteurChamp.SelectedItem is MyKernel.RUI.VueModele.SelectedChampVM;
}
private void Valider() {
// Differs from Annuler only in the second argument, true here and false there.
GalroVik.RUI.Vue.WindowManager.CloseWindow(this, true, true);
}
public System.Windows.Input.ICommand AnnulerCommand {
get {
return annulerCommand ??= new GalroVik.RUI.VueModele.DelegateCommand(Annuler);
}
}
private void Annuler() {
GalroVik.RUI.Vue.WindowManager.CloseWindow(this, false, true);
}
}
internal sealed partial class DateRangeOption {
/// <summary>
/// Every DateRangeKind value must have a case in both Libelle and ComputeStartDate, or those
/// members throw ArgumentOutOfRangeException.
/// </summary>
private readonly DateRangeKind period;
public static readonly System.String LibelleMemberName;
private DateRangeOption(DateRangeKind period) {
this.period = period;
}
/// <summary>
/// Exposes the Libelle property name, for example as a display member path for lists of options.
/// </summary>
static DateRangeOption() {
LibelleMemberName = MyCore.FW.Helper.ReflexionHelper<DateRangeOption>.GetNomMembreAvecAjout(o => o.Libelle);
}
private DateRangeKind GetPeriod() {
return period;
}
public System.String Libelle {
get {
System.String libelle;
switch (GetPeriod()) {
case DateRangeKind.Depuis1Mois:
libelle = global::MyTranslation.FW.Traduction.rs_Depuis1Mois;
break;
case DateRangeKind.Depuis3Mois:
libelle = global::MyTranslation.FW.Traduction.rs_Depuis3Mois;
break;
case DateRangeKind.Depuis6Mois:
libelle = global::MyTranslation.FW.Traduction.rs_Depuis6Mois;
break;
case DateRangeKind.Depuis1An:
libelle = global::MyTranslation.FW.Traduction.rs_Depuis1An;
break;
default:
throw new System.ArgumentOutOfRangeException();
}
return libelle;
}
}
/// <summary>
/// Yields one new option per DateRangeKind value in Enum.GetValues order; the sequence is lazy, so
/// each enumeration creates new instances.
/// </summary>
internal static global::System.Collections.Generic.IEnumerable<DateRangeOption> GetAllPeriods() {
return global::System.Enum.GetValues<DateRangeKind>().Select(
static c => {
return new DateRangeOption(c);
});
}
/// <summary>
/// Counts back from DateTime.Today, i.e. local midnight, so the current day is fully included;
/// AddMonths clamps the day, so the 31st minus one month in a 30-day month gives the 30th.
/// </summary>
internal System.DateTime ComputeStartDate() {
System.DateTime debut;
switch (GetPeriod()) {
case DateRangeKind.Depuis1Mois:
debut = System.DateTime.Today.AddMonths(-1);
break;
case DateRangeKind.Depuis3Mois:
debut = System.DateTime.Today.AddMonths(-3);
break;
case DateRangeKind.Depuis6Mois:
debut = System.DateTime.Today.AddMonths(-6);
break;
case DateRangeKind.Depuis1An:
debut = System.DateTime.Today.AddYears(-1);
break;
default:
throw new System.ArgumentOutOfRangeException();
}
return debut;
}
}
/// <summary>
/// Explorer entry for one table item, with a name fixed at construction and case-insensitive
/// substring search.
/// </summary>
internal sealed class TableItemViewModel : MyKernel.RUI.VueModele.SelectedBaseVM, MyData.RUI.VueModele.Interface.IItemExplorateur, GalroVik.RUI.VueModele.Interface.ISelectable, GalroVik.RUI.VueModele.Interface.IOuvrable, MyKernel.BI.BI.Interface.INom, GalroVik.RUI.VueModele.Interface.IRecherchable {
private readonly global::MyKernel.BI.BI.Classe.ItemTable itemTable;
private readonly DatabaseExplorerItem parentGroup;
private readonly System.String nom;
internal TableItemViewModel(global::MyKernel.BI.BI.Classe.ItemTable itemTable, DatabaseExplorerItem parentGroup, global::GalroVik.RUI.VueModele.Interface.ISelecteur selecteur) : base(selecteur) {
this.itemTable = itemTable;
// The full name is taken once, so later changes to the item are not reflected in Nom.
nom = GetItemTable().GetNomComplet();
this.parentGroup = parentGroup;
}
internal global::MyKernel.BI.BI.Classe.ItemTable GetItemTable() {
return itemTable;
}
internal DatabaseExplorerItem GetParentGroup() {
return parentGroup;
}
public System.String Nom {
get {
return nom;
}
}
public System.Boolean IsMatchRecherche(System.String recherche, System.Boolean exacte = false) {
// Ordinal case-insensitive substring match; an empty search matches every item and a null search
// throws ArgumentNullException.
return Nom.Contains(recherche, global::System.StringComparison.OrdinalIgnoreCase);
}
}
}
