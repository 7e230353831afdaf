using System;
using MyKernel.BI.BI.Classe;

namespace MyKernel.RPC.Client.Interface
{
	/// <summary>
	/// Fabrique du cache des commentaires de report : le client distant l'enregistre au démarrage
	/// (InjecteurDependanceMyBuilderRpc.Initialiser), l'application la demande par configuration.
	/// </summary>
	public static class FabriqueCommentaireReportCacheSimple
	{
		private static Func<ConfigurationServeur, ICommentaireReportCache>? constructeur;

		public static void Initialiser(Func<ConfigurationServeur, ICommentaireReportCache> constructeur)
		{
			FabriqueCommentaireReportCacheSimple.constructeur = constructeur;
		}

		public static ICommentaireReportCache Fabriquer(ConfigurationServeur configurationServeur)
		{
			return constructeur!(configurationServeur);
		}
	}
}
