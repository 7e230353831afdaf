using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Classe.DTO.Enum;
using VelmeRex.BI.Service;
using MyCore.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.Interface;
using ServerCenter.Classe;
using ServerCenter.Models;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;

namespace ServerCenter.Controllers;

#region Class

/// <summary>
/// Every endpoint requires an authenticated caller. Each action is also marked for CORS, so a
/// cross-origin browser client can call it under the default policy.
/// </summary>
[Authorize]
[ApiController]
public sealed class EngineController : ControllerBase {
	#region Constructors

	/// <summary>
	/// The single dependency is injected by the container. All calculation work is delegated to it,
	/// and this controller only adapts its results to HTTP.
	/// </summary>
	public EngineController(ServiceCenterApiClient serviceCenterApiClient) => this.centerApiClient = serviceCenterApiClient;

	#endregion

	#region fields

	private readonly ServiceCenterApiClient centerApiClient;

	#endregion

	#region public methods

	/// <summary>
	/// Exports the report with the specified format.
	/// </summary>
	/// <param name="calculId">The calculation id</param>
	/// <param name="reportId">The report id</param>
	/// <param name="format">The format</param>
	/// <returns>The file</returns>
	[HttpGet("/api/v1/calculate/{calculId}/export/")]
	[EnableCors]
	public ActionResult ExportReport([FromRoute, Required] long calculId, [FromQuery(Name = "reportId"), Required] string reportId, [FromQuery] EnumTypeExport format) {
		// Failures follow one rule: a failed result is logged and mapped through ToActionResult,
		// and a thrown exception is logged and mapped the same way. Either way the client gets an
		// error response instead of a file.
		try {
			var r = this.centerApiClient.ExportReport(calculId, reportId, format);
			if (!r.TryGetRetour(out var f)) {
				Journal.EcrireErreur(r.MessageErreur);
				return r.ToActionResult(this);
			}
			// The file name is passed to File, so the response carries a download disposition with
			// that name and the given MIME type.
			return this.File(f.result, f.contentType, f.fileName);
		} catch (Exception e) {
			Journal.EcrireException(e);
			return e.ToActionResult(this);
		}
	}

	/// <summary>
	/// Génération du commentaire pour le Builder
	/// </summary>
	/// <param name="calculId">The calculation id</param>
	/// <param name="reportId">The report id</param>
	/// <returns>The commmentary</returns>
	[HttpGet("/api/v1/calculate/{calculId}/comment-for-builder/")]
	[EnableCors]
	public ActionResult<string> GenererCommentairePourBuilder(
		[FromRoute, Required] long calculId,
		[FromQuery(Name = "reportId"), Required] string reportId) {
		try {
			var r = centerApiClient.GenererCommentairePourBuilder(calculId, reportId);
			// When the service reports an error, valueText is not read. The error message is what
			// reaches the log and the response.
			if (!r.TryGetRetour(out var valueText)) {
				Journal.EcrireErreur(r.MessageErreur);
				return r.ToActionResult(this);
			}
			return valueText;
		} catch (Exception e) {
			Journal.EcrireException(e);
			return e.ToActionResult(this);
		}
	}

	/// <summary>
	/// Define the conditions
	/// </summary>
	/// <param name="calculId">The id of the calculation</param>
	/// <param name="condition">The conditions by condition id</param>
	[HttpPatch("/api/v1/calculate/{calculId}/conditions/")]
	[EnableCors]
	public void DefineConditions(
		[FromRoute, Required] long calculId,
		[FromBody] Condition condition) {
		// No result is returned. An exception is only written to the journal, so the client always
		// sees success. A null body raises inside the try and is swallowed the same way.
		try {
			this.centerApiClient.DefineConditions(calculId, condition.ConditionId, condition.Values);
		} catch (Exception e) {
			Journal.EcrireException(e);
		}
	}

	/// <summary>
	/// Define the master detail.
	/// </summary>
	/// <param name="calculId">The id of the calculation</param>
	/// <param name="masterDetail">The master/detail parameters</param>
	[HttpPatch("/api/v1/calculate/{calculId}/master-details/")]
	[EnableCors]
	public void DefineMaitreDetail([FromRoute, Required] long calculId, [FromBody] MaitreDetailDTO masterDetail) {
		try {
			// Each value is flattened into a (ChampId, Valeur) tuple before the call. A null Valeurs
			// list throws inside the try and is only logged.
			this.centerApiClient.DefineMaitreDetail(calculId, masterDetail.ReportId, masterDetail.Reinitialiser, masterDetail.Valeurs.Select(v => (v.ChampId, v.Valeur)).ToList());
		} catch (Exception e) {
			Journal.EcrireException(e);
		}
	}

	/// <summary>
	/// Suppression du calcul
	/// </summary>
	/// <param name="calculId">Id du calcul à supprimer</param>
	[HttpDelete("/api/v1/calculate/{calculId}")]
	[EnableCors]
	public void DeleteCalculate([FromRoute, Required] long calculId) {
		// Deleting is fire-and-forget from the client's point of view. Errors, including an
		// unknown id, are logged and never reported back.
		try {
			this.centerApiClient.DeleteCalculate(calculId);
		} catch (Exception e) {
			Journal.EcrireException(e);
		}
	}

	/// <summary>
	/// Gets the value of the text.
	/// </summary>
	/// <param name="calculId">The calculation id</param>
	/// <param name="reportId">The report id</param>
	/// <param name="requestId">The request id</param>
	/// <returns>The value of the text if the text exists; otherwise, an error.</returns>
	[HttpGet("/api/v1/calculate/{calculId}/text/{reportId}")]
	[EnableCors]
	public ActionResult<ResultTextDTO> GetResultReportText([FromRoute, Required] long calculId, [FromRoute, Required] string reportId, [FromQuery(Name = "requestId"), Required] string requestId) {
		try {
			var r = this.centerApiClient.GetValeurTexte(calculId, reportId, requestId);
			if (!r.TryGetRetour(out var valueText)) {
				Journal.EcrireErreur(r.MessageErreur);
				return r.ToActionResult(this);
			}
			// Only the resultDTO member of the service result is returned. Its conversion to
			// ResultTextDTO depends on that type.
			return valueText.resultDTO;
		} catch (Exception e) {
			Journal.EcrireException(e);
			return e.ToActionResult(this);
		}
	}

	/// <summary>
	/// Création de la première étape du calcul et le traitement du premier round
	/// </summary>
	/// <param name="calculId">Id du calcul</param>
	/// <param name="reportId">Id du rapport à exécuter</param>
	/// <param name="runCondition">True pour exécuter start, first, conditions, start rules, if then et on before</param>
	/// <param name="projectName">Nom du projet</param>
	/// <returns>La liste des variables et leurs valeurs</returns>
	[HttpPost("/api/v1/calculate/")]
	[EnableCors]
	public RoundResultsDTO InitializeCalculation([Required, FromQuery(Name = "calculId")] long calculId, [Required, FromQuery(Name = "reportId")] string reportId, [Required, FromQuery(Name = "runCondition")] bool runCondition,
		[Required, FromQuery(Name = "projectName")] string projectName) {
		// These endpoints report errors inside RoundResultsDTO.Error instead of through the HTTP
		// status. Callers must check Error even on a 200 response.
		try {
			var jeton = ConstantesServerCenter.FetchAuthClaim(this.User.Claims.ToList(), projectName, reportId, false);
			if (!jeton.TryGetRetour(out var utilisateur)) {
				Journal.EcrireErreur(jeton.MessageErreur);
				return new RoundResultsDTO {
					Error = jeton.MessageErreur
				};
			}
			var r = centerApiClient.InitialisationCalcul(calculId, reportId, runCondition, projectName, utilisateur.UserName, utilisateur.VersionName, utilisateur.Membership, this.Licences().ToList());
			if (!r.TryGetRetour(out var result)) {
				Journal.EcrireErreur(r.MessageErreur);
				return new RoundResultsDTO {
					Error = r.MessageErreur
				};
			}

			// The service result is copied field by field into DTOs. Any field added to the engine
			// types has to be added here and in the other round mappings too, or it will be
			// dropped silently.
			return new RoundResultsDTO {
				CalculId = result.CalculId,
				RoundOutputs = result.RoundOutputs.Select(output => new RoundOutputValueDTO {
					ControlValue = output.ControlValue,
					MaskInput = output.MaskInput,
					OutputFormat = output.OutputFormat,
					Value = output.Value,
					ValueType = output.ValueType
				}).Infix(),
				ReportsErroredIds = EngineController.ToList(result.ReportsNameInError),
				RoundTabulations = result.RoundTabulations.Select(tabulation => new RoundTabulationDTO {
					ColumnCount = tabulation.ColumnCount,
					EnumArrondi = tabulation.EnumArrondi,
					EnumFrequency = tabulation.EnumFrequency,
					EnumPourMilling = tabulation.EnumPourMilling,
					LabelPourValeur = tabulation.LabelPourValeur,
					MaskInput = tabulation.MaskInput,
					MasterCategoryId = tabulation.MasterCategoryId,
					RowCount = tabulation.RowCount,
					TabCell = tabulation.TabCell.Select(cell => new TabCellOutputDTO {
						TotalEnfant = cell.TotalEnfant,
						TotalPath = cell.TotalPath,
						Values = cell.Values,
						ValueType = cell.ValueType
					}).Infix()
				}).Infix(),
				CalculationFinished = result.CalculationFinished
			};
		} catch (Exception e) {
			Journal.EcrireException(e);
			return new RoundResultsDTO {
				Error = e.Message
			};
		}
	}

#if AUTRE_VERSION_CALCUL
	/// <summary>
	/// Create the result that are available (it's used with the cache management)
	/// </summary>
	/// <param name="calculId">The calculation id</param>
	/// <param name="parameters">The parameters to use. Can be sent in the body or we can take them from the cache</param>
	/// <param name="projectName">The project name to use</param>
	/// <seealso cref="ServerCenter.Models.Parameters"/>
	/// <seealso cref="VelmeRex.BI.Service.ServiceCenterApiClient.InitialiserCalculGrosVolume(long, RapportContexte[], System.Collections.Generic.Dictionary{string, VelmeRex.BI.Classe.DTO.ParamètresRéférenceSérieDTO}, System.Collections.Generic.Dictionary{string, VelmeRex.BI.Classe.DTO.ParamètresGraphiqueDTO}, System.Collections.Generic.Dictionary{string, VelmeRex.BI.Classe.DTO.RapportDTO}, string, string)"/>
	[HttpPost("/api/v1/calculate/{calculId}/massive-initialization")]
	[EnableCors]
	public RoundResultsDTO InitializeCalculMassive([Required, FromRoute] long calculId, [FromBody] Parameters parameters, [Required, FromQuery(Name = "projectName")] string projectName) {
		// The body may be omitted by the client. A null Parameters then throws inside the try, and
		// the message ends up in Error.
		try {
			var r = this.centerApiClient.InitialiserCalculGrosVolume(calculId, parameters.ReportsContext, parameters.RefSerie, parameters.ChartParams, parameters.Reports, projectName, parameters.TranslationFactorySetting);
			if (!r.TryGetRetour(out var list)) {
				Journal.EcrireErreur(r.MessageErreur);
				return new RoundResultsDTO {
					Error = r.MessageErreur
				};
			}
			return new RoundResultsDTO {
				CalculId = list.CalculId,
				RoundOutputs = list.RoundOutputs.Select(output => new RoundOutputValueDTO {
					ControlValue = output.ControlValue,
					MaskInput = output.MaskInput,
					OutputFormat = output.OutputFormat,
					Value = output.Value,
					ValueType = output.ValueType
				}).Infix(),
				ReportsErroredIds = EngineController.ToList(list.ReportsNameInError),
				RoundTabulations = list.RoundTabulations.Select(tabulation => new RoundTabulationDTO {
					ColumnCount = tabulation.ColumnCount,
					EnumArrondi = tabulation.EnumArrondi,
					EnumFrequency = tabulation.EnumFrequency,
					EnumPourMilling = tabulation.EnumPourMilling,
					LabelPourValeur = tabulation.LabelPourValeur,
					MaskInput = tabulation.MaskInput,
					MasterCategoryId = tabulation.MasterCategoryId,
					RowCount = tabulation.RowCount,
					TabCell = tabulation.TabCell.Select(cell => new TabCellOutputDTO {
						TotalEnfant = cell.TotalEnfant,
						TotalPath = cell.TotalPath,
						Values = cell.Values,
						ValueType = cell.ValueType
					}).Infix()
				}).Infix(),
				CalculationFinished = list.CalculationFinished
			};
		} catch (Exception e) {
			Journal.EcrireException(e);
			return new RoundResultsDTO {
				Error = e.Message
			};
		}
	}

	/// <summary>
	/// Initializes a calculation for the start form
	/// </summary>
	/// <param name="calculId">The calculation id</param>
	/// <param name="reportId">The report Id</param>
	/// <param name="pathFile1">The file path 1 needed to initialize the study</param>
	/// <param name="pathFile2">The file path 2 needed to initialize the study</param>
	/// <param name="studyLabel">The label of the study</param>
	/// <param name="projectName">The project name</param>
	/// <returns>The variables</returns>
	[HttpPost("/api/v1/calculate/form-start")]
	[EnableCors]
	public RoundResultsDTO InitializeCalculFormStart([FromQuery(Name = "calculId")] long calculId, [FromQuery(Name = "reportId")] string reportId,
		[FromQuery(Name = "pathFile1")] string pathFile1, [FromQuery(Name = "pathFile2")] string? pathFile2, [FromQuery(Name = "studyLabel")] string studyLabel,
		[FromQuery(Name = "projectName")] string projectName) {
		// This endpoint has no try/catch, so an exception thrown by the service escapes to the
		// framework pipeline. It does not come back as an Error DTO.
		var r = centerApiClient.InitialiserCalculFormDepart(calculId, reportId, pathFile1, pathFile2, studyLabel, projectName);
		// AUnAttributNonNul is the failure test here. Retour is dereferenced only after it is
		// false.
		if (r.AUnAttributNonNul) {
			Journal.EcrireErreur(r.MessageErreur);
			return new RoundResultsDTO {
				Error = r.MessageErreur
			};
		}
		// The result is a tuple. c holds the errored report names, v the outputs and t the
		// tabulations. CalculationFinished is not set, so it keeps its default.
		var (c, v, t) = r.Retour!.Value;
		return new RoundResultsDTO {
			CalculId = calculId,
			RoundOutputs = v.Select(output => new RoundOutputValueDTO {
				ControlValue = output.ControlValue,
				MaskInput = output.MaskInput,
				OutputFormat = output.OutputFormat,
				Value = output.Value,
				ValueType = output.ValueType
			}).Infix(),
			ReportsErroredIds = EngineController.ToList(c),
			RoundTabulations = t.Select(tabulation => new RoundTabulationDTO {
				ColumnCount = tabulation.ColumnCount,
				EnumArrondi = tabulation.EnumArrondi,
				EnumFrequency = tabulation.EnumFrequency,
				EnumPourMilling = tabulation.EnumPourMilling,
				LabelPourValeur = tabulation.LabelPourValeur,
				MaskInput = tabulation.MaskInput,
				MasterCategoryId = tabulation.MasterCategoryId,
				RowCount = tabulation.RowCount,
				TabCell = tabulation.TabCell.Select(cell => new TabCellOutputDTO {
					TotalEnfant = cell.TotalEnfant,
					TotalPath = cell.TotalPath,
					Values = cell.Values,
					ValueType = cell.ValueType
				}).Infix()
			}).Infix()
		};
	}

#endif

	/// <summary>
	/// Enregistrement des messages de log sur le serveur
	/// </summary>
	/// <param name="calculId">Id du calcul</param>
	/// <param name="log">Message à écrire dans le fichier des logs</param>
	[HttpPost("/engine/v1/calculate/{calculId}/log")]
	[EnableCors]
	public void Log([Required, FromRoute] long calculId, [FromBody] Log log) {
		try {
			// A null body throws inside the try and is only logged, so the caller still receives
			// success.
			this.centerApiClient.Log(calculId, log.TabName);
		} catch (Exception e) {
			Journal.EcrireException(e);
		}
	}

	/// <summary>
	/// Recalculte une valeur pour un round
	/// </summary>
	/// <param name="calculId">Id du calcul</param>
	/// <param name="conditionId">Id de la question pour laquelle il faut recalculer une réponse</param>
	/// <param name="reportId">Id du rapport à exécuter</param>
	/// <param name="downloadResults">True pour télécharger les résultats</param>
	/// <returns>Une chaine de caractère reponse</returns>
	[HttpPatch("/api/v1/calculate/{calculId}/recalculate-response/")]
	[EnableCors]
	public ActionResult<string> Recalculate([FromRoute, Required] long calculId, [FromQuery(Name = "conditionId"), Required] string conditionId,
		[FromQuery(Name = "reportId"), Required] string reportId, [FromQuery(Name = "downloadResults")] bool downloadResults) {
		try {
			var r = centerApiClient.Recalculer(calculId, conditionId, reportId, downloadResults);
			if (!r.TryGetRetour(out var answer)) {
				Journal.EcrireErreur(r.MessageErreur);
				return r.ToActionResult(this);
			}
			return answer;
		} catch (Exception e) {
			Journal.EcrireException(e);
			return e.ToActionResult(this);
		}
	}

#if AUTRE_VERSION_CALCUL
	/// <summary>
	/// Réinitialise le calcul
	/// </summary>
	/// <param name="calculId">Id du calcul à réinitialiser</param>
	/// <param name="fileName">Nom du fichier des données</param>
	/// <param name="projectName">Nom du projet</param>
	/// <param name="selectedCase">Cas réduit choisi</param>
	[HttpPatch("/api/v1/calculate/{calculId}/{fileName}/{projectName}/reload")]
	[EnableCors]
	public void Reload([FromRoute, Required] long calculId, [FromRoute, Required] string fileName, [FromRoute, Required] string projectName, [FromBody(EmptyBodyBehavior = EmptyBodyBehavior.Allow)] string? selectedCase) {
		try {
			// The last argument is always true for this endpoint. The body may be empty, in which
			// case selectedCase is null.
			this.centerApiClient.ReinitialiserCalcul(calculId, fileName, projectName, selectedCase, true);
		} catch (Exception e) {
			Journal.EcrireException(e);
		}
	}

	/// <summary>
	/// Réinitialise un calcul si il existe ou l'initialise
	/// </summary>
	/// <param name="calculId">Id du calcul à réinitialiser</param>
	/// <param name="fileName">Nom du fichier des données</param>
	/// <param name="projectName">Nom du projet</param>
	/// <param name="selectedCase">Cas réduit choisi</param>
	/// <param name="runCondition">True pour rechanger et valider les conditions comme start, start rules & on before</param>
	/// <returns>True si le calcul a été initialisé ou réinitialisé</returns>
	[HttpPost("/api/v1/calculate/{calculId}/{fileName}/{projectName}/reload")]
	[EnableCors]
	public RetourSimple<bool> ReloadOrInitialize([FromRoute, Required] long calculId, [FromRoute, Required] string fileName, [FromRoute, Required] string projectName, [FromQuery(Name = "selectedCase")] string selectedCase, [FromQuery(Name = "runCondition")] bool runCondition) {
		try {
			// The service result is returned as is. An exception is turned into a failed
			// RetourSimple carrying the exception message.
			return this.centerApiClient.RechargerSinitialiserCalcul(calculId, fileName, projectName, selectedCase, runCondition);
		} catch (Exception e) {
			Journal.EcrireException(e);
			return RetourSimple<bool>.CréerErreur(e.Message);
		}
	}

#endif

	/// <summary>
	/// Effectue les controles d'un round
	/// </summary>
	/// <param name="calculId">Id du calcul</param>
	/// <param name="roundId">Nom du round</param>
	/// <param name="downloadResults">True pour télécharger les données (sauf les tables)</param>
	/// <returns>True si les controles ont été validés</returns>
	[HttpPatch("/api/v1/calculate/{calculId}/round/")]
	[EnableCors]
	public bool RunControles([FromRoute, Required] long calculId, [FromQuery(Name = "roundId"), Required] string roundId, [FromQuery(Name = "downloadResults")] bool downloadResults) {
		try {
			var r = centerApiClient.EffectuerControles(calculId, roundId, downloadResults);
			// Returning false cannot tell "controls not validated" apart from "service error" or
			// "exception". Only the log distinguishes them.
			if (r.AUnAttributNonNul) {
				Journal.EcrireErreur(r.MessageErreur);
				return false;
			}
			return r.Retour;
		} catch (Exception e) {
			Journal.EcrireException(e);
			return false;
		}
	}

	/// <summary>
	/// Run the condition for a given report.
	/// </summary>
	/// <param name="calculId">The calculation id</param>
	/// <param name="conditionId">The condition id to validate</param>
	/// <param name="reportId">The report id to use</param>
	/// <param name="download">Download results</param>
	/// <param name="recalculate">True to recalculate the results</param>
	/// <returns>True if the condition is validated</returns>
	[HttpPatch("/api/v1/calculate/{calculId}/round/condition")]
	[EnableCors]
	public bool RunCondition([FromRoute, Required] long calculId, [FromQuery(Name = "conditionId"), Required] string conditionId, [FromQuery(Name = "reportId"), Required] string reportId, [FromQuery(Name = "downloadResults")] bool download, [FromQuery(Name = "recalculate")] bool recalculate) {
		try {
			var r = centerApiClient.ValiderCondition(calculId, conditionId, reportId, download, recalculate);
			if (r.AUnAttributNonNul) {
				Journal.EcrireErreur(r.MessageErreur);
				return false;
			}
			return r.Retour;
		} catch (Exception e) {
			Journal.EcrireException(e);
			return false;
		}
	}

	/// <summary>
	/// Lancer les validations pour un formulaire donnée
	/// </summary>
	/// <param name="calculId">Id calcul</param>
	/// <param name="questionnaireId">Id du questionnaire</param>
	/// <param name="downloadResults">Télécharger les résultats du workspace</param>
	/// <returns>True ou False</returns>
	[HttpPatch("/api/v1/calculate/{calculId}/round/stage")]
	[EnableCors]
	public bool RunStart([FromRoute, Required] long calculId, [FromQuery(Name = "reportId"), Required] string questionnaireId, [FromQuery(Name = "downloadResults")] bool downloadResults) {
		try {
			// The query key is reportId, but it binds to questionnaireId.
			var r = centerApiClient.EffectuerStart(calculId, questionnaireId, downloadResults);
			if (r.AUnAttributNonNul) {
				Journal.EcrireErreur(r.MessageErreur);
				return false;
			}
			return r.Retour;
		} catch (Exception e) {
			Journal.EcrireException(e);
			return false;
		}
	}

	/// <summary>
	/// Lancement du on before
	/// </summary>
	/// <param name="calculId">Id du calcul</param>
	/// <param name="roundId">Nom du round</param>
	/// <param name="conditionId">Condition où il faut récupérer les valeurs</param>
	/// <param name="downloadResult">Télécharger les résultats</param>
	/// <param name="projectName">Le nom du projet</param>
	/// <returns>Le round</returns>
	[HttpPatch("/api/v1/calculate/{calculId}/round/other-questions")]
	[EnableCors]
	public RoundResultsDTO RunOnBefore([FromRoute, Required] long calculId, [FromQuery(Name = "roundId"), Required] string roundId, [FromQuery(Name = "conditionId"), Required] string conditionId,
		[FromQuery(Name = "downloadResults")] bool downloadResult, [FromQuery(Name = "projectName"), Required] string projectName) {
		try {
			var r = centerApiClient.ExecuterOnBefore(calculId, roundId, conditionId, downloadResult, projectName);
			if (!r.TryGetRetour(out var resultat)) {
				Journal.EcrireErreur(r.MessageErreur);
				return new RoundResultsDTO {
					Error = r.MessageErreur
				};
			}
			// Unlike the initialization endpoints, CalculationFinished is not copied here and
			// keeps its default.
			return new RoundResultsDTO {
				CalculId = resultat.CalculId,
				RoundOutputs = resultat.RoundOutputs.Select(output => new RoundOutputValueDTO {
					ControlValue = output.ControlValue,
					MaskInput = output.MaskInput,
					OutputFormat = output.OutputFormat,
					Value = output.Value,
					ValueType = output.ValueType
				}).Infix(),
				ReportsErroredIds = EngineController.ToList(resultat.ReportsNameInError),
				RoundTabulations = resultat.RoundTabulations.Select(tabulation => new RoundTabulationDTO {
					ColumnCount = tabulation.ColumnCount,
					EnumArrondi = tabulation.EnumArrondi,
					EnumFrequency = tabulation.EnumFrequency,
					EnumPourMilling = tabulation.EnumPourMilling,
					LabelPourValeur = tabulation.LabelPourValeur,
					MaskInput = tabulation.MaskInput,
					MasterCategoryId = tabulation.MasterCategoryId,
					RowCount = tabulation.RowCount,
					TabCell = tabulation.TabCell.Select(cell => new TabCellOutputDTO {
						TotalEnfant = cell.TotalEnfant,
						TotalPath = cell.TotalPath,
						Values = cell.Values,
						ValueType = cell.ValueType
					}).Infix()
				}).Infix()
			};
		} catch (Exception e) {
			Journal.EcrireException(e);
			return new RoundResultsDTO {
				Error = e.Message
			};
		}
	}

#if AUTRE_VERSION_CALCUL
	/// <summary>
	/// Enregistrement des paramètres minimum utilisé
	/// </summary>
	/// <param name="calculId">Id du calcul</param>
	/// <param name="project">Nom du projet</param>
	/// <param name="logLimitSize">Taille limite en Mo des images conservé pour les logs</param>
	[HttpPatch("/api/v1/calculate/{calculId}/setting-up")]
	[EnableCors]
	public void SettingUpCalcul([Required, FromRoute] long calculId, [FromQuery(Name = "project"), Required] string project, [FromQuery(Name = "logLimitSize")] double? logLimitSize) {
		try {
			// The third argument is always true. A null logLimitSize is passed through unchanged.
			this.centerApiClient.SettingUpCalcul(calculId, project, true, logLimitSize);
		} catch (Exception e) {
			Journal.EcrireException(e);
		}
	}
#endif

	#endregion

	#region private methods

	/// <summary>
	/// Returns a fresh list, empty for null or empty input, so callers can serialise it without
	/// null checks. ElementAt on a non-indexed collection makes each step linear, so for n items
	/// the whole copy is quadratic.
	/// </summary>
	private static List<string> ToList(IReadOnlyCollection<string>? value) {
		var result = new List<string>();
		if (value is null || value.Count == 0) {
			return result;
		}
		var length = value.Count;
		for (var i = 0; i < length; i++) {
			result.Add(value.ElementAt(i));
		}
		return result;
	}

	/// <summary>
	/// Wraps an action so that its duration is written to the log when it exceeds the configured limit.
	/// </summary>
	/// <typeparam name="T">The result type</typeparam>
	/// <param name="action">The action returning the result and its trace</param>
	/// <param name="name">The name of the action</param>
	/// <returns>The wrapped action</returns>
	private Func<T> Mesurer<T>(Func<(T, string)> action, string name) => () => {
		var chrono = new Chronometre(true);
		var (result, trace) = action();
		if (Parametres.EstTraceActive() && chrono.Duree > Parametres.DureeMaximaleTrace()) {
			Journal.EcrireJournal($"Durée de {name} : {chrono.Duree}{Environment.NewLine}{trace}", EnumLog.Information);
		}
		return result;
	};

	/// <summary>
	/// Each licence claim's value is deserialised from JSON. A claim with a malformed value throws
	/// from here.
	/// </summary>
	private IReadOnlyList<IAuthLicencePermissions> Licences() => this.User.Claims.Where(e => e.Type == IClaims.ClaimsLicences).Select(e => JsonService.Deserialise<IAuthLicencePermissions>(e.Value)).ToList();

	#endregion

	#region Nested Containers

	private static class IClaims {
		/// <summary>
		/// The claim type is the standard role claim URI followed by "/ClaimsLicences".
		/// </summary>
		public static readonly string ClaimsLicences = $"{ClaimTypes.Role}/{nameof(ClaimsLicences)}";
	}

	#endregion
}

#endregion
