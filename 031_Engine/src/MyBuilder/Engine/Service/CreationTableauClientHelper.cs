using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using GalroVik.FW;
using System.Runtime.CompilerServices;

namespace MyBuilder.Engine.Service
{
	/// <summary>
	/// Helper de cration du tableau avec les methodes partages Client & Service
	/// </summary>
	public static class CreationTableauClientHelper
	{
		/// <summary>
		/// Retourne le modle
		/// </summary>
		/// <param name="report">Rapport</param>
		/// <returns>modle</returns>
		public static SourceReportBase GetSource(ReportExecutableBase report)
		{
			// A multi-report resolves to one source only when every sub-report shares it; Distinct
			// relies on the source type's equality, so reference equality applies unless it is
			// overridden.
			if (report.IsMultiReport)
			{
				// Contrle que toutes les sources sont identique (mme modle)
				// Dtermination des diffrentes sources
				List<SourceReportBase> sourceList = report.SousReportList.Select(x => x.Source).Distinct().ToList();

				// Contle si toutes les source sont identique
				if (sourceList.Count == 1)
				{
					// Exactly one distinct source: the sub-reports share a model, so that source
					// stands for the whole report.
					return sourceList[0];
				}

				// Si toutes les source ne sont pas identique retourne null
				return null;
			}
			else
			{
				// A single report uses its own source directly, with no consistency check.
				return report.Source;
			}
		}

		/// <summary>
		/// Retourne la configuration serveur du rapport
		/// </summary>
		/// <param name="x">Rapport</param>
		/// <returns>Configuration serveur</returns>
		internal static (ConfigurationServeur? ConfigurationServeur, bool IsConfigurationServeurNull) ResolveServerConfiguration(ReportExecutableBase x)
		{
			ConfigurationServeur? configurationServeur = null;

			// This may be null for a multi-report whose sub-reports disagree, or when no source is
			// set.
			SourceReportBase? sourceReport = GetSource(x);
			if (x.IsMultiReport)
			{
				// The pattern match also rejects a null source, so mixed sources leave the
				// configuration null.
				if (sourceReport is SourceReportProjetBase sourceReportBase)
				{
					configurationServeur = sourceReportBase.GetConfigurationServeur();
				}
			}
			else
			{
				configurationServeur = (sourceReport as SourceReportProjetBase)?.GetConfigurationServeur();
			}

			// The flag is true when there is no configuration, when generation without data is
			// requested, or when the reporting engine runs locally; callers should test the flag,
			// not only the configuration.
			return (configurationServeur, configurationServeur == null || x.ProprieteGenerale.IsGenererSansDonnees || GalroVik.FW.Diagnostics.Diagnostics.IsMoteurReportingLocal);
		}

		/// <summary>
		/// Retourne le projet du rapport
		/// </summary>
		/// <param name="x">Rapport</param>
		/// <returns>Projet</returns>
		internal static Projet? GetProject(ReportExecutableBase x)
		{
			// Null when the sources differ or are not project-based, so callers must handle a
			// missing project.
			SourceReportProjetBase? sourceReport = GetSource(x) as SourceReportProjetBase;
			return sourceReport?.GetProjet();
		}
	}

}
