using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

using Xunit;

public sealed class SupprimerFiltreTests
{
    [Fact]
    public void Removing_a_filter_tells_the_callback_of_a_removal_and_undoing_it_of_an_addition()
    {
        var racine = new FiltreGroupe();
        racine.Liste.Add(new FiltreGroupe());
        var groupe = new FiltreGroupeVM(racine, null!, null!, null!, () => { }, null!, false, false, EnumTypeExecution.Interne);
        var actions = new List<EnumActionDeMiseAJour>();
        var suppression = new SupprimerFiltre(groupe.Liste[0], null!, false, null, (filtre, action) => actions.Add(action));

        UndoRedoManager.Do(suppression);
        UndoRedoManager.UnDo(suppression);

        Assert.Equal(new[] { EnumActionDeMiseAJour.Suppression, EnumActionDeMiseAJour.Ajout }, actions);
    }
}
