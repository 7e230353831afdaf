/*
 * View model for a searchable list of strings. It holds the full value list and an observable list
 * that shows the values matching the search text. Setting the search text rebuilds the observable
 * list. Setting the selected value re-runs a rule that reports when no value is selected.
 */
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;

internal sealed partial class SearchableListViewModel : ProprieteVueModeleDCBaseBase
{
    /// <summary>
    /// The property name is resolved once through reflection and reused for every change
    /// notification of ValeurRecherche.
    /// </summary>
    private static readonly string NomValeurRecherche =
        ReflexionHelper<SearchableListViewModel>.GetNomMembreAvecAjout(e => e.ValeurRecherche);

    private readonly List<string> _valeurs;
    private readonly MyObservableCollectionSimple<string> _listeValeurs;
    private RegleBase _regleValeurSelectionnee;
    private string _valeurRecherche;
    private string _valeurSelected;

    internal SearchableListViewModel(List<string> valeurs)
    {
        _valeurs = valeurs;
        _listeValeurs = new MyObservableCollectionSimple<string>(valeurs);
        // The rule reads the current selection through GetValeurSelected and reports
        // rs_AucuneValeurSelectionnee. Rules are checked once at construction, so the rule state
        // is set before any value is chosen.
        _regleValeurSelectionnee = new RegleStringVide(GetValeurSelected, ValidationPredicate,
            Traduction.rs_AucuneValeurSelectionnee);
        Regles.Add(_regleValeurSelectionnee);
        RegleHelper.Verifier(Regles);
    }

    public MyObservableCollectionSimple<string> ListeValeurs => _listeValeurs;

    public string ValeurRecherche
    {
        get => _valeurRecherche;
        set
        {
            // Setting the same text again skips both the notification and the rebuild of the list.
            if (value == _valeurRecherche)
                return;

            _valeurRecherche = value;
            OnPropertyChanged(NomValeurRecherche);
            ListeValeurs.Clear();
            // Null or empty search text restores the full list. Any other text keeps only the
            // values that CorrespondARecherche accepts, in their original order.
            if (string.IsNullOrEmpty(_valeurRecherche))
            {
                ListeValeurs.AddRange(_valeurs);
                return;
            }

            ListeValeurs.AddRange(_valeurs.Where(CorrespondARecherche));
        }
    }

    public string ValeurSelected
    {
        get => _valeurSelected;
        set
        {
            // There is no equality check or change notification here. Each set re-checks the
            // selection rule.
            _valeurSelected = value;
            _regleValeurSelectionnee.Verifier();
        }
    }

    protected override void Appliquer()
    {
    }
}
