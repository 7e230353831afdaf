using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.RPC.Client.Converters;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using TelbeZa.RPC;
using MyCore.FW.Classe;

namespace VelmeRex.RPC.Client
{
    /// <summary>
    /// The calculation API of the Center web server (024's EngineController) over the back end's calculations: a
    /// calculation is started on a dashboard (GetCalcul), then computed round by round (ExecuterRound). A round is a tab
    /// of the dashboard, by its name, or one report; a condition (the "question" of a round) is one of the dashboard's
    /// conditions, which takes its default value again; the controls of a round pass when none of its reports fails.
    /// </summary>
    public sealed partial class ServiceCenterApiGrpc
    {
        /// <summary>
        /// Starts a calculation of the dashboard reportId of the project for the user and computes its first tab, every
        /// condition taking its default value first when runCondition. The back end draws the new calculation's id, which
        /// the answer carries: the caller's calculId is not kept.
        /// </summary>
        public RetourAvecCodeErreur<ResultatRound> InitialisationCalcul(long calculId, string reportId, bool runCondition, string projectName,
            string login, string idLicence, List<AttributDTO> attributs, List<IAuthLicencePermissions> licences)
        {
            var calcul = GetCalcul(projectName, login, idLicence, reportId, attributs, false, licences, string.Empty, string.Empty);
            if (!calcul.TryGetRetour(out var c))
            {
                return new RetourAvecCodeErreur<ResultatRound>(calcul);
            }
            return ExecuterRound(long.Parse(c.result.CalculId), string.Empty, string.Empty, string.Empty, runCondition, true);
        }

        /// <summary>
        /// The reports of the tab roundId computed after the condition conditionId took its default value again (the
        /// calculation knows its project).
        /// </summary>
        public RetourAvecCodeErreur<ResultatRound> ExecuterOnBefore(long calculId, string roundId, string conditionId, bool downloadResults, string projectName)
            => ExecuterRound(calculId, roundId, string.Empty, conditionId, false, downloadResults);

        /// <summary>
        /// The report reportId computed again after the condition conditionId took its default value again; the answer is
        /// the report's first value (empty for a table, or without downloadResults). A report that fails gives an error
        /// naming it.
        /// </summary>
        public RetourAvecCodeErreur<string> Recalculer(long calculId, string conditionId, string reportId, bool downloadResults)
        {
            var round = ExecuterRound(calculId, string.Empty, reportId, conditionId, false, downloadResults);
            if (!round.TryGetRetour(out var r))
            {
                return new RetourAvecCodeErreur<string>(round);
            }
            if (r.ReportsNameInError.Count > 0)
            {
                return new RetourAvecCodeErreur<string>(nameof(Recalculer), reportId);
            }
            return r.RoundOutputs.FirstOrDefault()?.Value ?? string.Empty;
        }

        /// <summary>Whether every report of the tab roundId computes.</summary>
        public RetourAvecErreur<bool> EffectuerControles(long calculId, string roundId, bool downloadResults)
            => SansErreur(ExecuterRound(calculId, roundId, string.Empty, string.Empty, false, downloadResults));

        /// <summary>Whether the report reportId computes, after the condition conditionId took its default value again when recalculate.</summary>
        public RetourAvecErreur<bool> ValiderCondition(long calculId, string conditionId, string reportId, bool downloadResults, bool recalculate)
            => SansErreur(ExecuterRound(calculId, string.Empty, reportId, recalculate ? conditionId : string.Empty, false, downloadResults));

        /// <summary>Whether the report reportId computes once every condition took its default value.</summary>
        public RetourAvecErreur<bool> EffectuerStart(long calculId, string reportId, bool downloadResults)
            => SansErreur(ExecuterRound(calculId, string.Empty, reportId, string.Empty, true, downloadResults));

        /// <summary>Writes the calculation's audit of the tab tabName (EnregistrerAuditDashboard).</summary>
        public void Log(long calculId, string tabName) => EnregistrerAuditDashboard(calculId, tabName);

        private RetourAvecCodeErreur<ResultatRound> ExecuterRound(long calculId, string onglet, string reportId, string conditionId, bool conditionsParDefaut, bool telecharger)
        {
            var response = _clientCenterApi.ExecuterRound(new ExecuterRoundRequest
            {
                CalculId = calculId,
                Onglet = onglet ?? string.Empty,
                ReportId = reportId ?? string.Empty,
                ConditionId = conditionId ?? string.Empty,
                ConditionsParDefaut = conditionsParDefaut,
                Telecharger = telecharger
            });
            return response.RetourCase switch
            {
                ExecuterRoundResponse.RetourOneofCase.Erreur => response.Erreur.ToRetour<ResultatRound>(),
                ExecuterRoundResponse.RetourOneofCase.Round => response.Round.ToObjet(calculId),
                _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
            };
        }

        private static RetourAvecErreur<bool> SansErreur(RetourAvecCodeErreur<ResultatRound> round)
            => round.TryGetRetour(out var r) ? new RetourAvecErreur<bool>(r.ReportsNameInError.Count == 0) : new RetourAvecErreur<bool>(round);
    }
}

namespace VelmeRex.RPC.Client.Converters
{
    public static partial class ConverterCenterAPI
    {
        /// <summary>A round's values and tables as the message carries them (what the Center gives of them).</summary>
        public static RoundProto ToProto(this ResultatRound round)
        {
            var proto = new RoundProto { Termine = round.CalculationFinished, ReportsEnErreur = { round.ReportsNameInError } };
            proto.Valeurs.AddRange(round.RoundOutputs.Select(v => new RoundValeurProto
            {
                ReportId = v.ControlValue ?? string.Empty, Valeur = v.Value ?? string.Empty, Type = v.ValueType ?? string.Empty, Masque = v.MaskInput ?? string.Empty
            }));
            proto.Tabulations.AddRange(round.RoundTabulations.Select(t => new RoundTabulationProto
            {
                ReportId = t.MasterCategoryId ?? string.Empty, Titre = t.LabelPourValeur ?? string.Empty, NombreColonnes = t.ColumnCount,
                Lignes = { t.TabCell.Select(c => new RoundLigneProto { Valeurs = { c.Values.Select(v => v ?? string.Empty) } }) }
            }));
            return proto;
        }

        internal static ResultatRound ToObjet(this RoundProto proto, long calculId)
        {
            var round = new ResultatRound { CalculId = calculId, CalculationFinished = proto.Termine };
            round.ReportsNameInError.AddRange(proto.ReportsEnErreur);
            round.RoundOutputs.AddRange(proto.Valeurs.Select(v => new RoundOutputValueDTO { ControlValue = v.ReportId, Value = v.Valeur, ValueType = v.Type, MaskInput = v.Masque }));
            round.RoundTabulations.AddRange(proto.Tabulations.Select(t => new RoundTabulationDTO
            {
                MasterCategoryId = t.ReportId, LabelPourValeur = t.Titre, ColumnCount = t.NombreColonnes, RowCount = t.Lignes.Count,
                TabCell = t.Lignes.Select(l => new TabCellOutputDTO { Values = l.Valeurs.ToList() }).ToList()
            }));
            return round;
        }
    }
}
