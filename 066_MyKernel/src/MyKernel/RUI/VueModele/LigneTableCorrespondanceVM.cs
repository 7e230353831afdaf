/*
 * View model for one row of a correspondence table, holding an editable key, a list of editable
 * values and a command that removes the row. Each row keeps its parent TableCorrespondanceVM and
 * reports edits back to it by setting IsModified. A key edit also re-runs the parent's table rule
 * before the change is marked. Removal is delegated to the parent, which owns the row list.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele;

public sealed class LigneTableCorrespondanceVM : VueModeleBase
{
    // ReSharper disable once PrivateFieldCanBeConvertedToLocalVariable
    private readonly TableCorrespondanceVM _TableCorrespondanceVM;
    /// <summary>
    /// Public name strings for the bound properties, filled once by the static constructor.
    /// </summary>
    public static readonly string ClefName;
    private readonly ValeurTexteModifiableVM _Clef;
    public static readonly string IsCleEditableName;
    private readonly bool _IsCleEditable;
    public static readonly string ValeursName;
    private readonly ObservableCollection<ValeurTexteModifiableVM> _Valeurs;
    public static readonly string SupprimerLigneCommandName;
    private ICommand _SupprimerLigneCommand;

    internal LigneTableCorrespondanceVM(TableCorrespondanceVM tableCorrespondanceVM, string clef, bool isCleEditable, IEnumerable<string> valeurs, ISelecteur selecteur)
    {
        _TableCorrespondanceVM = tableCorrespondanceVM;
        _IsCleEditable = isCleEditable;
        _Clef = new ValeurTexteModifiableVM(clef, selecteur);
        // Key renames are routed to ClefNomChanged so the parent's rule is checked again.
        _Clef.NomChanged += ClefNomChanged;


        _Valeurs = new ObservableCollection<ValeurTexteModifiableVM>();
        foreach (var valeur in valeurs)
        {
            // A null value becomes an empty string, so every cell has an editable text object.
            _Valeurs.Add(valeur == null ? new ValeurTexteModifiableVM(String.Empty, selecteur) : new ValeurTexteModifiableVM(valeur, selecteur));
        }

        // Subscribed after the initial fill, so building the row does not mark the table modified.
        _Valeurs.CollectionChanged += ValeursChanged;
        // Only the values present now get a NomChanged handler; values added to Valeurs later are
        // reported only through CollectionChanged.
        EnumerableHelper.ForEach(Valeurs, EcouterNomChangement);
    }

#pragma warning disable CA1810
    // ReSharper disable once RedundantNameQualifier
    static LigneTableCorrespondanceVM()
#pragma warning restore CA1810
    {

        {
            {
                ClefName = ReflexionHelper<LigneTableCorrespondanceVM>.GetNomMembreAvecAjout(x => x.Clef); ;
            }
        }

        {
            {
                IsCleEditableName = ReflexionHelper<LigneTableCorrespondanceVM>.GetNomMembreAvecAjout(x => x.IsCleEditable); ;
            }
        }
        {
            {
                ValeursName = ReflexionHelper<LigneTableCorrespondanceVM>.GetNomMembreAvecAjout(x => x.Valeurs); ;
            }
        }

        {
            {
                SupprimerLigneCommandName = ReflexionHelper<LigneTableCorrespondanceVM>.GetNomMembreAvecAjout(x => x.SupprimerLigneCommand); ;
            }
        }
    }

    private void ValeursChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        _TableCorrespondanceVM.IsModified = true;
    }

    public ValeurTexteModifiableVM Clef => _Clef;

    private void ClefNomChanged(object sender, EventArgs e)
    {
        // Verification runs before IsModified is set, so the rule sees the new key first.
        _TableCorrespondanceVM.RegleTableDeCorrespondance.Verifier();

        _TableCorrespondanceVM.IsModified = true;
    }

    public bool IsCleEditable => _IsCleEditable;

    public ObservableCollection<ValeurTexteModifiableVM> Valeurs => _Valeurs;

    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public ICommand SupprimerLigneCommand => _SupprimerLigneCommand ??= new DelegateCommand(SupprimerLigne);

    private void SupprimerLigne()
    {
        // The parent removes the row; this row keeps no list of its own.
        _TableCorrespondanceVM.RetirerLigne(this);
    }

    private void EcouterNomChangement(ValeurTexteModifiableVM valeurTexteModifiableVM)
    {
        valeurTexteModifiableVM.NomChanged += OnValeurTexteModifiableNomChanged;
    }

    private void OnValeurTexteModifiableNomChanged(object sender, EventArgs e)
    {
        _TableCorrespondanceVM.IsModified = true;
    }
}
