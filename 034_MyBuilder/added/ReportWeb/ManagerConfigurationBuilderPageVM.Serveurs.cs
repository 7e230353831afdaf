using MyException.FW.Classe;

namespace MyBuilder.RUI.VueModele;

public partial class ManagerConfigurationBuilderPageVM
{
    /// <summary>
    /// Loads the configured project servers again and lists them with their projects.
    /// </summary>
    internal RetourAvecErreur ChargerServeursProjets()
    {
        var retour = new RetourAvecErreur(ManagerConfigurationProjet.ChargerServeurs());
        if (retour.IsOperationReussie)
            RemplirServeursProjets();
        return retour;
    }
}
