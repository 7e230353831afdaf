namespace MyAdministrator.BI.Service.Interface;

using MyIdentity.Service.Interface;
using MyKernel.BI.BI.Classe;
using MyIdentity.BI.Service.Interface;

/// <summary>Classe representant la fabrique des services de réponse asynchrone de la serialisation simple</summary>
public static class FabriqueSerialisationSimple
{
    /// <summary>fonction constructeur du service de serialisation simple</summary>
    private static System.Func<ConfigurationServeur, IServiceSerialisationCallBack, ISerialisationSimple> m_constructeur;

    /// <summary>Methode pour Initialiser la fabrique du service de serialisation simple</summary>
    /// <param name="constructeur">fonction constructeur</param>
    public static void Initialiser(
        System.Func<ConfigurationServeur,
        MyIdentity.Service.Interface.IServiceSerialisationCallBack, MyIdentity.BI.Service.Interface.ISerialisationSimple
        > constructeur)
    {
        // Replaces any constructor registered before. It must run before CreateSerialisation, or
        // that call invokes a null delegate and throws NullReferenceException.
        m_constructeur = constructeur;
    }

    /// <summary>Methode pour construire un Service de serialisation simple</summary>
    /// <param name="configuration">configuration du serveur</param>
    /// <param name="callback">interface de reponse asynchrone pour la serialisation simple</param>
    /// <returns>le service de serialisation simple</returns>
    internal static MyIdentity.BI.Service.Interface.ISerialisationSimple CreateSerialisation(
        MyKernel.BI.BI.Classe.ConfigurationServeur configuration, 
        MyIdentity.Service.Interface.IServiceSerialisationCallBack callback)
    {
        // Each call goes through the registered function, so whether a new service comes back for
        // each configuration and callback is up to that function.
        return m_constructeur(configuration, callback);
    }
}
