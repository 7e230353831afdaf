using System.Collections.ObjectModel;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;

namespace MyKernel.RUI.VueModele;

/// <summary>
/// A lookup table being edited: a copy of the stored table, its column names and its rows (the
/// default-value row first, with a key that can't be edited).
/// </summary>
public sealed partial class TableCorrespondanceVM : VueModeleBase<TableCorrespondance>
{
    public static readonly string NomName = ReflexionHelper<TableCorrespondanceVM>.GetNomMembreAvecAjout(x => x.Nom);
    public static readonly string NomColonnesName = ReflexionHelper<TableCorrespondanceVM>.GetNomMembreAvecAjout(x => x.NomColonnes);
    public static readonly string LignesBindedName = ReflexionHelper<TableCorrespondanceVM>.GetNomMembreAvecAjout(x => x.Lignes);

    public TableCorrespondanceVM(ITableCorrespondanceDC parent, TableCorrespondance tableCorrespondance) : base(tableCorrespondance.Cloner())
    {
        Parent = parent;
        Original = tableCorrespondance;
        RegleTableDeCorrespondance = new RegleTableDeCorrespondance(this);
        InitialiserValeurs();
    }

    public ITableCorrespondanceDC Parent { get; }
    public TableCorrespondance Original { get; }
    public TableCorrespondance TableDeCorrespondance => ObjetBinded;
    public RegleTableDeCorrespondance RegleTableDeCorrespondance { get; }
    public string Nom => ObjetBinded.Nom;
    public ObservableCollection<ValeurTexteModifiableVM> NomColonnes { get; private set; }
    public ObservableCollection<LigneTableCorrespondanceVM> Lignes { get; private set; }

    public bool IsModified
    {
        get => ObjetBinded.IsModified;
        set => ObjetBinded.IsModified = value;
    }

    /// <summary>Rebuilds the columns and rows from the table; the rows only once its values are loaded.</summary>
    public void InitialiserValeurs()
    {
        NomColonnes = new(ObjetBinded.NomColonnesList.Select(nom => new ValeurTexteModifiableVM(nom, null)));
        Lignes = new();
        if (ObjetBinded.IsCharged)
        {
            Lignes.Add(new LigneTableCorrespondanceVM(this, string.Empty, false, ObjetBinded.ValeursParDefaut, null));
            foreach (var valeur in ObjetBinded.Valeurs)
                Lignes.Add(new LigneTableCorrespondanceVM(this, valeur.Key, true, valeur.Value, null));
        }
        OnPropertyChanged(NomColonnesName);
        OnPropertyChanged(LignesBindedName);
        RegleTableDeCorrespondance.Verifier();
    }

    internal void RetirerLigne(LigneTableCorrespondanceVM ligne)
    {
        Lignes.Remove(ligne);
        RegleTableDeCorrespondance.Verifier();
        IsModified = true;
    }
}
