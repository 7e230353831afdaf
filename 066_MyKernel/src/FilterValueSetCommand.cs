/*
 * Undoable command that writes a filter's chosen values into the bound filter object: the
 * first-value list and an optional second value. The constructor snapshots the current Valeur1
 * list and Valeur2 string, and InternalUnDo restores them. When applied, an entry matching the
 * translated empty label becomes the null-filter constant. Date, date-time and time entries are
 * parsed as current-culture text and rewritten in the invariant search formats, and all other text
 * is copied unchanged.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using GalroVik.FW;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class FilterValueSetCommand(FiltreVM pObject, FiltreValeurVM pTo) : UndoRedoBase
{
    private readonly FiltreVM    _objetBinding        = pObject;
    private readonly ObservableCollection<FiltreValeurSelectedVM>? _valeur1       = pTo.Valeurs1;
    /// <summary>
    /// ToList takes a separate copy, so the Clear in InternalDo cannot empty the snapshot that undo
    /// relies on.
    /// </summary>
    private readonly List<string> _ancienneValeur1 = pObject.ObjetBinded.Valeur1.ToList();
    private readonly ObservableCollection<FiltreValeurSelectedVM> _valeur2        = pTo.Valeur2;
    private readonly FiltreValeurVM _filtreValeurVM      = pTo;
    private readonly string    _ancienneValeur2 = pObject.ObjetBinded.Valeur2;
    protected override void InternalDo()
    {
        // Clearing first leaves Valeur1 holding only the new selection; if no first-value
        // collection was supplied, it stays empty.
        _objetBinding.ObjetBinded.Valeur1.Clear();
        if (_valeur1 != null)
        {
            foreach (string Nom in _valeur1.Select(x => x.Nom))
            {
                // The empty label is checked before the picker switch, so it is never handed to
                // DateTime.Parse or TimeSpan.Parse.
                if (Nom.Equals(MyTranslation.FW.Traduction.rs_Vide, StringComparison.OrdinalIgnoreCase))
                {
                    _objetBinding.ObjetBinded.Valeur1.Add(GalroVikConstante.CTE_VALEURNULLFILTRE);
                }
                else
                {
                    // Date picker with hour picker keeps the full date-time, date picker alone
                    // keeps only .Date, hour picker alone parses a TimeSpan, and neither picker
                    // copies the text as is. A parse throws FormatException when the text does not
                    // fit the current culture.
                    switch (_filtreValeurVM.IsAfficherDatePicker)
                    {
                        case true when _filtreValeurVM.IsAfficherHeurePicker:
                        {
                            DateTime DateTime = DateTime.Parse(Nom, CultureInfo.CurrentCulture, DateTimeStyles.None);
                            _objetBinding.ObjetBinded.Valeur1.Add(DateTime.ToString(GalroVikConstante.CTE_FORMATDATEHEURERECHERCHE, CultureInfo.InvariantCulture));
                            break;
                        }
                        case true when !_filtreValeurVM.IsAfficherHeurePicker:
                        {
                            DateTime DateTime = DateTime.Parse(Nom, CultureInfo.CurrentCulture, DateTimeStyles.None);
                            _objetBinding.ObjetBinded.Valeur1.Add(DateTime.Date.ToString(GalroVikConstante.CTE_FORMATDATERECHERCHE, CultureInfo.InvariantCulture));
                            break;
                        }
                        case false when _filtreValeurVM.IsAfficherHeurePicker:
                        {
                            TimeSpan TimeSpan = TimeSpan.Parse(Nom, CultureInfo.CurrentCulture);
                            _objetBinding.ObjetBinded.Valeur1.Add(TimeSpan.ToString(GalroVikConstante.CTE_FORMATHEURERECHERCHE, CultureInfo.InvariantCulture));
                            break;
                        }
                        default:
                            _objetBinding.ObjetBinded.Valeur1.Add(Nom);
                            break;
                    }
                }
            }
        }

        // The second value is used only when the operator takes two operands and at least one item
        // exists, and only the first item is read.
        if (_valeur2.Any() && _filtreValeurVM.IsOperateur2Operandes)
        {
            string Nom = _valeur2.First().Nom;
            if (Nom.Equals(MyTranslation.FW.Traduction.rs_Vide, StringComparison.OrdinalIgnoreCase))
            {
                _objetBinding.ObjetBinded.Valeur2 = GalroVikConstante.CTE_VALEURNULLFILTRE;
                // Each branch returns here, so the null reset at the end runs only when no second
                // value applies.
                return;
            }
            switch (_filtreValeurVM.IsAfficherDatePicker)
            {
                case true when _filtreValeurVM.IsAfficherHeurePicker:
                {
                    DateTime DateTime = DateTime.Parse(Nom, CultureInfo.CurrentCulture, DateTimeStyles.None);
                    _objetBinding.ObjetBinded.Valeur2 = DateTime.ToString(GalroVikConstante.CTE_FORMATDATEHEURERECHERCHE, CultureInfo.InvariantCulture);
                    return;
                }
                case true when !_filtreValeurVM.IsAfficherHeurePicker:
                {
                    DateTime DateTime = DateTime.Parse(Nom, CultureInfo.CurrentCulture, DateTimeStyles.None);
                    _objetBinding.ObjetBinded.Valeur2 = DateTime.Date.ToString(GalroVikConstante.CTE_FORMATDATERECHERCHE, CultureInfo.InvariantCulture);
                    return;
                }
                case false when _filtreValeurVM.IsAfficherHeurePicker:
                {
                    TimeSpan TimeSpan = TimeSpan.Parse(Nom, CultureInfo.CurrentCulture);
                    _objetBinding.ObjetBinded.Valeur2 = TimeSpan.ToString(GalroVikConstante.CTE_FORMATHEURERECHERCHE, CultureInfo.InvariantCulture);
                    return;
                }
                default:
                    _objetBinding.ObjetBinded.Valeur2 = Nom;
                    return;
            }
        }

        // Clears Valeur2 for one-operand operators or an empty second selection.
        _objetBinding.ObjetBinded.Valeur2 = null!;
    }
    protected override void InternalUnDo()
    {
        // Undo rebuilds the same list instance from the snapshot rather than replacing it.
        _objetBinding.ObjetBinded.Valeur1.Clear();
        foreach (string Valeur in _ancienneValeur1)
        {
            _objetBinding.ObjetBinded.Valeur1.Add(Valeur);
        }

        _objetBinding.ObjetBinded.Valeur2 = _ancienneValeur2;
    }
    /// <summary>
    /// Reports the command as useful even when the values are unchanged.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }
    public override string GetLibelle()
    {
        return string.Empty;
    }
}
