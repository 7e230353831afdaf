using System.Windows.Input;
using GalroVik.RUI.VueModele;
using Xunit;

/// <summary>
/// The commands that the views bind their buttons to: the view asks ICommand whether the button is enabled and
/// runs it through ICommand.
/// </summary>
public class DelegateCommandTests
{
    [Fact]
    public void A_bound_command_is_enabled_by_its_rule_and_runs_its_action()
    {
        bool isPossible = false;
        int executions = 0;
        ICommand commande = new DelegateCommand(() => executions++, () => isPossible);

        Assert.False(commande.CanExecute(null));
        isPossible = true;
        Assert.True(commande.CanExecute(null));
        commande.Execute(null);
        Assert.Equal(1, executions);

        Assert.True(((ICommand)new DelegateCommand(() => { })).CanExecute(null));
    }

    [Fact]
    public void A_missing_parameter_of_a_value_type_enables_the_command_without_asking_its_rule_but_a_missing_reference_is_asked()
    {
        ICommand commandeEntier = new DelegateCommand<int>(_ => { }, i => i > 0);
        string? recu = "non demandé";
        ICommand commandeTexte = new DelegateCommand<string?>(_ => { }, s => { recu = s; return s != null; });

        Assert.True(commandeEntier.CanExecute(null));
        Assert.False(commandeEntier.CanExecute(0));
        Assert.False(commandeTexte.CanExecute(null));
        Assert.Null(recu);
    }

    [Fact]
    public void A_command_of_a_value_type_bound_without_parameter_runs_with_the_default_value()
    {
        int? recu = null;
        ICommand commande = new DelegateCommand<int>(i => recu = i);

        commande.Execute(null);

        Assert.Equal(0, recu);
    }

    [Fact]
    public void An_async_command_clicked_again_while_it_runs_is_disabled_and_does_not_start_twice()
    {
        var enCours = new TaskCompletionSource();
        int executions = 0;
        ICommand commande = new DelegateCommandAsync(_ => { executions++; return enCours.Task; });

        commande.Execute(null);
        Assert.False(commande.CanExecute(null));
        commande.Execute(null);
        enCours.SetResult();
        Assert.Equal(1, executions);
    }
}
