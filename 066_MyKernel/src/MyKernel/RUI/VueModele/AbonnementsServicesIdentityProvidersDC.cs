/*
 * Keeps at most one identity-provider subscription per server configuration. Adding a server
 * builds its subscription, which opens a callback client, then subscribes the optional callback
 * and loads the initial cache info. Removing a server disposes its subscription. The indexer
 * returns null for a null or unknown server instead of throwing.
 */
using System.Collections.Generic;

using MyCore.FW.Helper; // FW

using MyIdentity.BI.Interface; // BI

using MyIdentityProvider.Service.Classe;
using MyIdentityProvider.Abstraction.Interface;

namespace MyKernel.RUI.VueModele;

public sealed class AbonnementsServicesIdentityProvidersDC
{
  private readonly IDictionary<MyKernel.BI.BI.Classe.ConfigurationServeur, AbonnementServiceIdentityProviderDC> abonnements = new Dictionary<MyKernel.BI.BI.Classe.ConfigurationServeur, AbonnementServiceIdentityProviderDC>();

  public AbonnementsServicesIdentityProvidersDC() : base()
  {
  }

  private IDictionary<MyKernel.BI.BI.Classe.ConfigurationServeur, AbonnementServiceIdentityProviderDC> GetAbonnements()
  {
    return this.abonnements;
  }

  /// <summary>
  /// Adding a server already present disposes its previous subscription and replaces it;
  /// the callback is optional and initial cache states are fetched right after.
  /// </summary>
  public void AjouterEtChargerServeur(MyKernel.BI.BI.Classe.ConfigurationServeur configurationServeur, IServiceIdentityProviderCallBack serviceIdentityProviderCallBack, IEnumerable<IConfigurationIdentityProvider> configurationsLdaps)
  {
    // Disposing any previous subscription first prevents two live clients for the same server.
    this.RetirerServeur(configurationServeur);
    this.GetAbonnements()[configurationServeur] = new AbonnementServiceIdentityProviderDC(configurationServeur);

    if (serviceIdentityProviderCallBack != null)
      this.GetAbonnements()[configurationServeur].Abonner(serviceIdentityProviderCallBack);

    // Runs after subscribing, so the initial state requests use the new subscription's dictionary.
    this.GetAbonnements()[configurationServeur].ActualiserInformationsChargementCache(configurationsLdaps);
  }

  public void RetirerServeur(MyKernel.BI.BI.Classe.ConfigurationServeur configuration)
  {
    if (this.GetAbonnements().ContainsKey(configuration))
    {
      AbonnementServiceIdentityProviderDC client = this.GetAbonnements()[configuration];
      // The entry is removed before Dispose, so the dictionary never holds a disposed subscription
      // even if Dispose throws.
      this.GetAbonnements().Remove(configuration);
      client.Dispose();
    }
  }

  public AbonnementServiceIdentityProviderDC this[MyKernel.BI.BI.Classe.ConfigurationServeur configuration]
  {
    get
    {
      // The null check is needed because Dictionary throws ArgumentNullException on a null key; a
      // missing key also returns null.
      return configuration != null && this.GetAbonnements().TryGetValue(configuration, out var abonnement) ? abonnement : null;
    }
  }
}
