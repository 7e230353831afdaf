using MyKernel.RUI.VueModele;

using Xunit;

public class ObservableCollectionAddRangeTests
{
    [Fact]
    public void Removing_an_item_given_twice_keeps_the_item_that_was_not_asked_for()
    {
        var valeurs = new ObservableCollectionAddRange<string>(new[] { "a", "b" });

        valeurs.RemoveRange(new[] { "a", "a" });

        Assert.Equal(new[] { "b" }, valeurs);
    }
}
