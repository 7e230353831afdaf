/*
 * Keeps one process-wide constructor delegate for IAuthentificationSimple. Initialiser must run
 * before the first Fabriquer call, and a later Initialiser call replaces the delegate for every
 * call that follows.
 */
#nullable enable
namespace MyKernel.BI.Service.Authentification;

public static class FabriqueAuthentificationSimple
{
    private static Func<MyKernel.BI.BI.Classe.ConfigurationMySystemBase, MyIdentity.BI.Service.Interface.IServiceAuthentificationCallBack, MyIdentity.BI.Interface.IAuthentificationSimple> _constructeur;

    public static void Initialiser(Func<MyKernel.BI.BI.Classe.ConfigurationMySystemBase, MyIdentity.BI.Service.Interface.IServiceAuthentificationCallBack, MyIdentity.BI.Interface.IAuthentificationSimple> constructeur)
    {
        _constructeur = constructeur;
    }

    public static MyIdentity.BI.Interface.IAuthentificationSimple Fabriquer(MyKernel.BI.BI.Classe.ConfigurationMySystemBase configuration, MyIdentity.BI.Service.Interface.IServiceAuthentificationCallBack callBack)
    {
        // The configuration and callback are passed to the stored delegate as they are, and its
        // result is returned unchanged.
        return _constructeur(configuration, callBack);
    }
}
