using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Persistance;
using MyServer.Service.Classe;

/// <summary>
/// The served projects as the Center's calls open them: the project by its name, its configuration, and a reading
/// persistence opened on it with no user's session.
/// </summary>
internal static partial class ProjectServerCache
{
    /// <summary>
    /// The named project, loaded from its source if it is not loaded yet.
    /// </summary>
    internal static RetourAvecErreur<ProjetServeur> GetOrLoadProjet(string nomProjet) => GetProjet(nomProjet);

    /// <summary>
    /// The configuration of the source of the named project.
    /// </summary>
    internal static RetourAvecErreur<ConfigurationMySystemBase> GetConfigMySystemeForProject(string nomProjet)
    {
        var retourProjet = GetOrLoadProjet(nomProjet);
        if (!retourProjet.TryGetRetour(out ProjetServeur projet))
        {
            return retourProjet.ToRetour<ConfigurationMySystemBase>();
        }

        return new RetourAvecErreur<ConfigurationMySystemBase>(projet.SourceProjet.Configuration);
    }

    /// <summary>
    /// A reading persistence on the named project's store, under a token that names the project and the server alone.
    /// </summary>
    internal static RetourAvecErreur<PersistanceMySystemClientLecture> CreatePersistanceMySystemAnonyme(string nomProjet)
    {
        var retourConfiguration = GetConfigMySystemeForProject(nomProjet);
        if (!retourConfiguration.TryGetRetour(out ConfigurationMySystemBase configuration))
        {
            return retourConfiguration.ToRetour<PersistanceMySystemClientLecture>();
        }

        return PersistanceMySystemClientLecture.InstancierLecture(new ServicePersistanceCallBackBouchon(false), configuration, new Jeton(nomProjet, EnumProduit.Server), true);
    }
}
