/*
 * Tracks the identity-provider cache state for one server and relays the service's callbacks to
 * registered subscribers. One long-lived client is created in the constructor with this object as
 * its callback, so server notifications arrive through the interface methods. Each notification
 * first updates a dictionary that holds the latest loading info for each provider configuration,
 * then forwards the call to every subscriber in the order they subscribed. The current info for
 * each provider can also be requested on demand through short-lived clients.
 */
using System;
using System.Collections.Generic;

using MyCore.FW.Helper; // FW

using GalroVik.RUI.VueModele; // RUI

using MyIdentity.BI.Interface; // BI

using MyIdentityProvider.Service.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.MyEnum;

using MyException.FW.Classe;

namespace MyKernel.RUI.VueModele;

public sealed class AbonnementServiceIdentityProviderDC : VueModeleBase, IServiceIdentityProviderCallBack, IDisposable // RUI
{
  private readonly IReadOnlyConfigurationServeur configurationServeur;
  private readonly ServiceIdentityProviderClient client;
  /// <summary>
  /// Holds subscribers in subscription order; a subscriber appears at most once.
  /// </summary>
  private readonly IList<IServiceIdentityProviderCallBack> abonnes = new List<IServiceIdentityProviderCallBack>();
  /// <summary>
  /// Keyed by provider configuration using that type's equality; its values are replaced, never
  /// mutated.
  /// </summary>
  private readonly IDictionary<IConfigurationIdentityProvider, InfoChargementCacheIdentityProvider> informationsChargementCache = new Dictionary<IConfigurationIdentityProvider, InfoChargementCacheIdentityProvider>();

  internal AbonnementServiceIdentityProviderDC(IReadOnlyConfigurationServeur configurationServeur) : base() // FW
  {
    this.configurationServeur = configurationServeur;

    // A null provider configuration and this as the callback make this client the channel for the
    // server's push notifications.
    this.client = new ServiceIdentityProviderClient(configurationServeur, null, this);
    this.client.Initialiser();
  }

  private IDictionary<IConfigurationIdentityProvider, InfoChargementCacheIdentityProvider> GetInformationsChargementCache()
  {
    return this.informationsChargementCache;
  }

  #region Dispose

  public void Dispose()
  {
    this.client?.Dispose();
  }

  #endregion Dispose

  public void ActualiserInformationsChargementCache(IEnumerable<IConfigurationIdentityProvider> configurationsIdentityProviders)
  {
    // Runs one request per configuration in sequence, each with its own client.
    configurationsIdentityProviders.ForEach(this.ActualiserInformationsChargementCache); // FW
  }

  public void ActualiserInformationsChargementCache(IConfigurationIdentityProvider configurationIdentityProvider)
  {
    // The request client covers a single provider and is disposed when the method returns. If
    // TryGetRetour fails, the existing entry for that provider is left unchanged.
    using var clientRequete = new ServiceIdentityProviderClient(this.configurationServeur, configurationIdentityProvider, new ServiceIdentityProviderCallBackBouchon());
    if (clientRequete.GetInfoChargementCacheIdentityProvider().TryGetRetour(out var infoChargementCacheIdentityProvider))
      this.GetInformationsChargementCache()[configurationIdentityProvider] = infoChargementCacheIdentityProvider;
  }

  public void Abonner(IServiceIdentityProviderCallBack abonne)
  {
    // Subscribing the same object twice has no effect.
    this.abonnes.AddIfNotContains(abonne);
  }

  public void Desabonner(IServiceIdentityProviderCallBack abonne)
  {
    // Unsubscribing an object that is not subscribed does nothing.
    if (this.abonnes.Contains(abonne))
      this.abonnes.Remove(abonne);
  }

  #region IServiceIdentityProviderCallBack

  public void OnFaulted(String serveur)
  {
    // Marks only the providers already in the dictionary as EnErreur, then notifies subscribers;
    // unknown providers are not added.
    this.GetInformationsChargementCache().ForEach(x => this.MettreAJourEtat(x.Key, EnumEtatCacheIdentityProvider.EnErreur));
    this.abonnes.ForEach(x => x.OnFaulted(serveur));
  }

  public void CallBack_Chargement_Debut(String serveur, IConfigurationIdentityProvider configurationIdentityProvider)
  {
    this.MettreAJourEtat(configurationIdentityProvider, EnumEtatCacheIdentityProvider.EnCoursDeChargement);
    this.abonnes.ForEach(x => x.CallBack_Chargement_Debut(serveur, configurationIdentityProvider));
  }

  public void CallBack_Chargement_EnCours(String serveur, IConfigurationIdentityProvider configurationIdentityProvider, EnumProgressionChargementCacheIdP progression)
  {
    this.MettreAJourEtat(configurationIdentityProvider, EnumEtatCacheIdentityProvider.EnCoursDeChargement);
    this.abonnes.ForEach(x => x.CallBack_Chargement_EnCours(serveur, configurationIdentityProvider, progression));
  }

  public void CallBack_Chargement_Termine(String serveur, IConfigurationIdentityProvider configurationIdentityProvider, InfoChargementCacheIdentityProvider infoChargementCacheIdP)
  {
    // On completion the server's info replaces the entry as a whole, while the other callbacks
    // change only its state.
    this.GetInformationsChargementCache()[configurationIdentityProvider] = infoChargementCacheIdP;
    this.abonnes.ForEach(x => x.CallBack_Chargement_Termine(serveur, configurationIdentityProvider, infoChargementCacheIdP));
  }

  public void CallBack_Chargement_EnErreur(String serveur, IConfigurationIdentityProvider configurationIdentityProvider, String message)
  {
    this.MettreAJourEtat(configurationIdentityProvider, EnumEtatCacheIdentityProvider.EnErreur);
    this.abonnes.ForEach(x => x.CallBack_Chargement_EnErreur(serveur, configurationIdentityProvider, message));
  }

  private void MettreAJourEtat(IConfigurationIdentityProvider identityProvider, EnumEtatCacheIdentityProvider etat)
  {
    if (this.GetInformationsChargementCache().TryGetValue(identityProvider, out var info))
    {
      // The with expression copies the record and keeps its other values, so an entry loaded
      // earlier keeps its details and only Etat changes.
      this.GetInformationsChargementCache()[identityProvider] = info with
      {
        Etat = etat
      };
    }
    else
    {
      // A provider seen for the first time gets an entry with only its state set and nulls for the
      // remaining two constructor values.
      this.GetInformationsChargementCache()[identityProvider] = new InfoChargementCacheIdentityProvider(etat, null, null);
    }
  }

  #endregion IServiceIdentityProviderCallBack
}
