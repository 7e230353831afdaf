using System;
using System.Windows.Input;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;

namespace MyData.RUI.VueModele;

/// <summary>
/// A named value of a menu that runs an action when chosen, with a description for its tooltip.
/// </summary>
public class NommableValeurCommandeVM<T> : NommableValeurVM<T>
{
    private readonly Func<T, string> getDescription;
    private ICommand commande;

    public NommableValeurCommandeVM(Action action, Func<T> getValeur, Func<T, string> getNom, Func<T, string> getDescription) : base(getValeur(), getNom)
    {
        this.getDescription = getDescription;
        Action = action;
    }

    public Action Action { get; }

    public string Description => getDescription(Valeur);

    public ICommand Commande => commande ??= new DelegateCommand(Action);
}
