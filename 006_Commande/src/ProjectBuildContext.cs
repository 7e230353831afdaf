using MyBuilder.BI.BI.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;

internal static class ProjectBuildContext {
    /// <summary>
    /// Created on first use, with the servers saved for the command-line product.
    /// </summary>
    private static ManagerProjetBuilder _managerProjetBuilder;

    internal static ManagerProjetBuilder ManagerProjetBuilder {
        get {
            if (_managerProjetBuilder == null) {
                _managerProjetBuilder = new ManagerProjetBuilder(EnumProduit.MyRecordCli, false);
                _managerProjetBuilder.ChargerServeurs();
            }
            return _managerProjetBuilder;
        }
    }

    /// <summary>
    /// Adds the named project of the named server when the saved servers don't hold it.
    /// </summary>
    internal static void AjouterProjet(string serveur, string projet) {
        if (ManagerProjetBuilder.GetSources().Any(s => s.Connexion.Nom == serveur && s.Nom == projet))
            return;
        var serveurProjet = new ServeurProjet(new ConfigurationServeur(serveur));
        serveurProjet.Sources.Add(new SourceProjetBuilder(EnumProduit.MyRecordCli, serveurProjet, projet));
        ManagerProjetBuilder.ServeursProjets.Add(serveurProjet);
    }
}
