/*
 * Gathers the parts of a SQL query before it is built: fields used, fields in the SELECT, FROM
 * tables, joins, destination indexes and a blob-masking flag. Callers fill the lists through the
 * add methods and read them back through read-only views, which the two interfaces expose. The
 * internal constructor seeds the select fields, tables and joins in one step.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;

namespace MyKernel.BI.Moteur.Classe;

public class PreparationMoteurSQL : IReadOnlyPreparationMoteurSQL, IReadOnlyPreparationMoteurNonSQL
{
    readonly List<IFormuleExecutionBI<Champ>> _ChampsUtilises = new();
    readonly List<int> _ChampCalculeTelbeZa = new();
    readonly List<int> _IndexChampDestDansRequete = new();
    readonly List<ChampMoteurSQL> _ChampsDansSelect = new();
    readonly List<Table> _ToutesTablesDansFROM = new();
    readonly List<Jointure> _ToutesJointures = new();
    readonly bool _IsMasquerValeurBlob;

    public PreparationMoteurSQL(bool isMasquerValeurBlob)
    {
        _IsMasquerValeurBlob = isMasquerValeurBlob;
    }

    /// <summary>
    /// Each field is passed as both source and destination, so repeated fields are dropped. Tables
    /// and joins are appended as given, with no duplicate check.
    /// </summary>
    internal PreparationMoteurSQL(IEnumerable<Champ> champs, IEnumerable<Table> tables, IEnumerable<Jointure> jointures, bool isMasquerValeurBlob, EnumTypeExecution enumTypeExecution) :
    this(isMasquerValeurBlob)
    {
        foreach (var champ in champs)
            AjouterChampDansSelect(champ, champ, enumTypeExecution);

        AddJointures(tables);
        AddJointures(jointures);
    }

    public IReadOnlyList<IFormuleExecutionBI<Champ>> ChampUtilises => _ChampsUtilises;
    public void AjouterChampUtilise(IFormuleExecutionBI<Champ> champ) => _ChampsUtilises.Add(champ);

    /// <summary>
    /// Unlike the other lists, this one is handed out as a mutable List, so callers fill it
    /// directly.
    /// </summary>
    public List<int> ChampCalculeTelbeZa => _ChampCalculeTelbeZa;

    public IReadOnlyList<int> IndexChampDestDansRequete => _IndexChampDestDansRequete;

    public void AddIndexChampDestDansRequete(int index) => _IndexChampDestDansRequete.Add(index);

    public IReadOnlyList<ChampMoteurSQL> ChampDansSelect => _ChampsDansSelect;

    /// <summary>
    /// Only the source is compared. A later call with the same source but a different destination
    /// is ignored. Each call scans the whole list.
    /// </summary>
    public void AjouterChampDansSelect(IChampSQL champSource, Champ champDestination, EnumTypeExecution execution)
    {
        //Il ne faut pas ajouter le même champ 2 fois
        if (_ChampsDansSelect.All(b => !b.ChampSource.EstIdentiqueUtilise(champSource)))
            _ChampsDansSelect.Add(new(champSource, champDestination, execution));
    }

    public IReadOnlyCollection<Table> Tables => _ToutesTablesDansFROM;

    public void AjouterTable(Table table) => _ToutesTablesDansFROM.Add(table);

    internal void AddJointures(IEnumerable<Table> tables) => _ToutesTablesDansFROM.AddRange(tables);

    public IReadOnlyList<Jointure> Jointures => _ToutesJointures;

    public bool IsMasquerValeurBlob => _IsMasquerValeurBlob;

    public void AjouterJointure(Jointure jointure) => _ToutesJointures.Add(jointure);

    internal void AddJointures(IEnumerable<Jointure> jointures) => _ToutesJointures.AddRange(jointures);
    /// <summary>
    /// Removes only the first matching entry, and does nothing if there is no match.
    /// </summary>
    internal void RemoveJointure(Jointure jointure) => _ToutesJointures.Remove(jointure);
}
