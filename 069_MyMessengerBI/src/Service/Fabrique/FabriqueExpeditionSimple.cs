/*
 * Static factory that stores a constructor delegate. Initialiser must run before Fabriquer,
 * because Fabriquer invokes the stored delegate, and a null delegate throws
 * NullReferenceException.
 */
using MyKernel.BI.BI.Classe;
using MyMessenger.BI.Service.Interface;
using System;

namespace MyMessenger.BI.Service.Fabrique;

public static class FabriqueExpeditionSimple
{
    #region Méthodes

    /// <summary>
    /// Replaces any delegate set before. The state is static, so every later Fabriquer call in the
    /// process uses this delegate.
    /// </summary>
    public static void Initialiser(Func<ConfigurationServeur, IServiceExpeditionCallBack, IExpeditionSimple> constructeur)
    {
        _Construteur = constructeur;
    }

    public static IExpeditionSimple Fabriquer(ConfigurationServeur configurationServeur, IServiceExpeditionCallBack serviceExpeditionCallBack)
    {
        return _Construteur(configurationServeur, serviceExpeditionCallBack);
    }

    #endregion

    #region Attributs

    private static Func<ConfigurationServeur, IServiceExpeditionCallBack, IExpeditionSimple> _Construteur;

    #endregion
}
