using System;
using System.Collections.Generic;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Interface;
using MyException.FW.Classe;
using MyException.FW;

namespace MyBuilder.Engine.Service
{
	/// <summary>
	/// Gre licence autorisation faon BuilderOnly (aucun <see cref="JetonLicence"/>).
	/// </summary>
	public sealed class ServiceLicenceAutorisation : IDisposable
	{
		private readonly IServiceAutorisationLicence serviceAutorisationLicence;

		/// <summary>
		/// Instancie <see cref="ServiceLicenceAutorisation"/>.
		/// </summary>
		/// <param name="configuration"></param>
		public ServiceLicenceAutorisation(ConfigurationServeur configuration)
		{
			// The client comes from the registered factory, which must be initialised before this
			// constructor runs.
			serviceAutorisationLicence = FabriqueServiceLicenceAutorisation.CreateService(configuration);
		}

		/// <summary>
		/// Retourne whether le utilisateur a le croisement de modle via locene starter.
		/// </summary>
		/// <param name="modelesId">Modelesid.</param>
		/// <param name="nomProjet">Le nom projet.</param>
		public RetourAvecErreur<bool> GetAutorisationCroisementModeleFromLicenceStarter(List<string> modelesId, string nomProjet)
		{
			// Forwards the call directly; any error is returned in the result object and this
			// wrapper does not throw it.
			return this.serviceAutorisationLicence.GetAutorisationCroisementModeleFromLicenceStarter(modelesId, nomProjet);
		}

		public void Dispose()
		{
			// Closes the underlying service client; use in a using block so the channel is
			// released.
			this.serviceAutorisationLicence.Fermer();
		}
	}
}
