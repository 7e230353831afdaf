using System.Collections.ObjectModel;

using MyKernel.RUI.VueModele;

using Xunit;

public class ObservableCollectionHelperTests
{
    [Fact]
    public void Sorting_a_collection_with_repeated_values_orders_every_copy()
    {
        var valeurs = new ObservableCollection<int> { 2, 1, 2, 1 };

        valeurs.Sort(x => x);

        Assert.Equal(new[] { 1, 1, 2, 2 }, valeurs);
    }
}
