using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace MyKernel.RUI.VueModele;

public sealed class FiltreValeurSelectedVM : ValeurTexteModifiableVM
{
    private static readonly string PropriétéImageIsValeurPersonnalisedNom;
    static FiltreValeurSelectedVM()
    {
        ParameterExpression param = Expression.Parameter(typeof(FiltreValeurSelectedVM), "f");

        // Builds f => f.IsValeurPersonnalised through the getter so the notified name is resolved
        // once, statically.
        Expression<Func<FiltreValeurSelectedVM, bool>> lambda = Expression.Lambda<Func<FiltreValeurSelectedVM, bool>>(Expression.Property(param, typeof(FiltreValeurSelectedVM).GetMethod($"get_{nameof(IsValeurPersonnalised)}")!), param);

        PropriétéImageIsValeurPersonnalisedNom = ReflexionHelper<FiltreValeurSelectedVM>.GetNomMembreAvecAjout(lambda);
    }

    private readonly Func<MyObservableValeurTexteCollection?> getValeursAutorisees;
    internal FiltreValeurSelectedVM(string nom, ISelecteur selecteur, Func<MyObservableValeurTexteCollection?> getValeursAutorisees) : base(nom: nom, selecteur)
    {
        this.getValeursAutorisees = getValeursAutorisees;
    }
    /// <summary>
    /// Null allowed list means no list to compare against, so the value is never custom. Otherwise
    /// custom only when no allowed entry has exactly the same name (ordinal, case-sensitive).
    /// Getter runs each call, so result tracks the current list.
    /// </summary>
    public bool IsValeurPersonnalised => this.getValeursAutorisees() is not null && !this.getValeursAutorisees()!.Any(t => this.Nom.Equals(t.Nom, StringComparison.Ordinal));
    /// <summary>
    /// Callers must invoke this when the allowed list or name changes; the property has no setter
    /// to raise it.
    /// </summary>
    /// <summary>
    /// The value stands for an empty field (the translated "empty" text that the add-empty command puts in).
    /// </summary>
    public bool IsValeurVide => Nom == MyTranslation.FW.Traduction.rs_Vide;
    internal void NotifyPersonnalisedChanged() => this.OnPropertyChanged(PropriétéImageIsValeurPersonnalisedNom);
}
