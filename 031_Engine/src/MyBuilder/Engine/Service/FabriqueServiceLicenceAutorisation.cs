using System;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Interface;

namespace MyBuilder.Engine.Service
{
	/// <summary>
	/// Fabrique de service de licence d'autorisation
	/// </summary>
	public static class FabriqueServiceLicenceAutorisation
	{
		/// <summary>
		/// Null until Initialiser is called; static, so one registration serves the whole process.
		/// </summary>
		private static Func<ConfigurationServeur, IServiceAutorisationLicence>? constructeur;

		/// <summary>
		/// Initialisation de la fabrique
		/// </summary>
		/// <param name="constructeur">Constructeur d'objet d'accs au service de licence d'autorisation</param>
		public static void Initialiser(Func<ConfigurationServeur, IServiceAutorisationLicence> constructeur)
		{
			FabriqueServiceLicenceAutorisation.constructeur = constructeur;
		}

		internal static IServiceAutorisationLicence CreateService(ConfigurationServeur x)
		{
			// Fails with NullReferenceException when no constructor was registered beforehand.
			return constructeur!(x);
		}
	}
}
