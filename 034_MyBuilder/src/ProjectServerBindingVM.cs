/*
 * View model for a project server that keeps its own reference to the ServeurProjet it was built
 * with and exposes that object through the ObjetBinded override.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

internal sealed class ProjectServerBindingVM : ServeurProjetVM
{
    #region Constructeur

    internal ProjectServerBindingVM(ServeurProjet serveurProjet, ManagerConfigurationBaseVM managerConfiguration, SelecteurUnique<MyKernel.RUI.VueModele.Interface.ISelectableProjetSourceVM> selectableProjetSource)
        : base(serveurProjet, managerConfiguration, selectableProjetSource)
    {
        this.serveurProjet = serveurProjet;
    }

    #endregion

    #region Propriétés surchargables

    public override ServeurProjet ObjetBinded
    {
        get
        {
            return this.serveurProjet;
        }
    }

    /// <summary>
    /// Assigned once in the constructor, after the base constructor has run.
    /// </summary>
    private readonly ServeurProjet serveurProjet;
    #endregion
}
