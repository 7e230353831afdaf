using System;
using MyKernel.BI.BI.Classe;

namespace MyBuilder.Engine.Service
{
	/// <summary>
	/// Fabrique de cration de tableau simple
	/// </summary>
	public static class FabriqueCreationTableauSimple
	{
		/// <summary>
		/// Null until Initialiser is called; every Fabriquer call depends on that registration
		/// happening first.
		/// </summary>
		private static Func<ConfigurationServeur, IServiceCreationTableauCallBack, ICreationTableauSimple>? constructeur;

		/// <summary>
		/// Initialisation de la fabrique
		/// </summary>
		/// <param name="constructeur">Constructeur d'objet de cration de tableau simple</param>
		public static void Initialiser(Func<ConfigurationServeur, IServiceCreationTableauCallBack, ICreationTableauSimple> constructeur)
		{
			// A later call replaces the constructor for all subsequent callers, since the field is
			// static and shared.
			FabriqueCreationTableauSimple.constructeur = constructeur;
		}

		/// <summary>
		/// Fabrique l'objet de cration de tableau simple.
		/// </summary>
		/// <param name="configurationServeur">Configuration serveur.</param>
		/// <param name="callBack">Service CallBack.</param>
		/// <returns>Instance de cration de tableau simple.</returns>
		public static ICreationTableauSimple Fabriquer(ConfigurationServeur configurationServeur, IServiceCreationTableauCallBack callBack)
		{
			// Throws NullReferenceException if Initialiser was never called, because the
			// null-forgiving operator hides the check.
			return constructeur!(configurationServeur, callBack);
		}
	}
}
