using Xunit;

/// <summary>The list of values that a condition's default value is picked from: its search and its rule.</summary>
public class SearchableListViewModelTests
{
    [Fact]
    public void The_search_keeps_the_values_that_contain_it_whatever_the_case_and_an_empty_search_shows_them_all()
    {
        var vm = new SearchableListViewModel(new List<string> { "Paris", "Lyon", "Marseille" });

        vm.ValeurRecherche = "AR";
        Assert.Equal(new[] { "Paris", "Marseille" }, vm.ListeValeurs);

        vm.ValeurRecherche = string.Empty;
        Assert.Equal(new[] { "Paris", "Lyon", "Marseille" }, vm.ListeValeurs);
    }

    [Fact]
    public void The_list_is_refused_until_a_value_is_selected()
    {
        var vm = new SearchableListViewModel(new List<string> { "Paris" });
        Assert.False(vm.IsValide().IsOperationReussie);

        vm.ValeurSelected = "Paris";
        Assert.True(vm.IsValide().IsOperationReussie);
    }
}
