/*
 * Presents one launch-history record, formatting its start, end, scheduled start and total
 * duration in the current culture and summarising its result as a label. Its detail entries load
 * lazily on the first read of LogsDetails, asynchronously through the dispatcher. While that load
 * runs IsChargementDetailEnCours is true and LibelleResult shows a placeholder; when it ends, a
 * change notice for LibelleResult makes the label recount errors or alerts from the loaded
 * entries. Each detail entry is wrapped in a LogDetailVM that receives this record as parent along
 * with the shared persistence object, filter id, CSV flag and detail selector.
 */
using System;
using System.Globalization;
using System.Linq;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.Vue.Fenetres;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
    public sealed class LogHistoriqueLancementVM : SelectedBaseVM<LogHistoriqueLancement>
    {
        private readonly EnumTypeLog typeLog;
        /// <summary>
        /// Filter id sent with the detail query and handed on to each child entry.
        /// </summary>
        private readonly string idFiltre;
        private readonly PersistanceMySystemClientProgramation persistance;
        private readonly bool isProgrammation;
        private readonly bool isCSVBOM;
        /// <summary>
        /// Set once by the constructor; stays default(DateTime) when the stored text cannot be
        /// parsed.
        /// </summary>
        private readonly DateTime schedulesStartDateTime;
        public static readonly string SchedulesStartFormatCultureName;
        /// <summary>
        /// Declared new to hide an inherited member of the same name; holds the property name used
        /// to raise LibelleResult changes.
        /// </summary>
        private new static readonly string LibelleResultName;
        private static readonly string IsChargementDetailEnCoursName;
        private bool isChargementDetailEnCours;
        private readonly SelecteurUnique<LogDetailVM> selecteurDetail;
        /// <summary>
        /// Lazily created cache of child entries, filled by GetDetailsLogs.
        /// </summary>
        private ObservableCollectionAddRange<LogDetailVM> logsDetails;


        public LogHistoriqueLancementVM(LogHistoriqueLancement item, ISelecteur selecteur, EnumTypeLog typeLog, string idFiltre, PersistanceMySystemClientProgramation persistance, bool isProgrammation, bool isCSVBOM, SelecteurUnique<LogDetailVM> selecteurDetail = null)
            : base(item, selecteur)
        {
            this.typeLog = typeLog;
            this.idFiltre = idFiltre;
            this.persistance = persistance;
            this.isProgrammation = isProgrammation;
            this.isCSVBOM = isCSVBOM;
            this.selecteurDetail = selecteurDetail;

            // The stored scheduled start is parsed with French rules (day before month); a null or
            // unparsable string leaves the field at DateTime.MinValue.
            CultureInfo provider = CultureInfo.CreateSpecificCulture("fr-FR");
            if (DateTime.TryParse(ObjetBinded.SchedulesStartDateTime, provider, DateTimeStyles.None, out DateTime result))
                schedulesStartDateTime = result;
        }

        static LogHistoriqueLancementVM()
        {
            SchedulesStartFormatCultureName = ReflexionHelper<LogHistoriqueLancementVM>.GetNomMembreAvecAjout(t => t.SchedulesStartFormatCulture);
            LibelleResultName = ReflexionHelper<LogHistoriqueLancementVM>.GetNomMembreAvecAjout(t => t.LibelleResult);
            IsChargementDetailEnCoursName = ReflexionHelper<LogHistoriqueLancementVM>.GetNomMembreAvecAjout(t => t.IsChargementDetailEnCours);
        }

        private string StartDateTime
        {
            get { return ObjetBinded.StartDateTime; }
        }

        private string SchedulesStartDateTime
        {
            get { return ObjetBinded.SchedulesStartDateTime; }
        }

        public string Duree
        {
            get { return ObjetBinded.Duree; }
        }

        private DateTime StartDateTimeConverted
        {
            get { return ObjetBinded.StartDateTimeConverted; }
        }

        public string StartFormatCulture
        {
            get { return StartDateTimeConverted.ToString(CultureInfo.CurrentCulture); }
        }

        private DateTime EndDateTimeConverted
        {
            get { return ObjetBinded.EndDateTimeConverted; }
        }

        public string EndFormatCulture
        {
            get { return EndDateTimeConverted.ToString(CultureInfo.CurrentCulture); }
        }

        private TimeSpan DureeTotale
        {
            // Difference between the converted end and start of the run.
            get { return EndDateTimeConverted - StartDateTimeConverted; }
        }

        public string DureeTotaleCulture
        {
            // hh is the hours component of the span (0 to 23), so whole days are not shown: 26
            // hours 5 minutes renders as 02:05:00.
            get { return DureeTotale.ToString(@"hh\:mm\:ss", CultureInfo.CurrentCulture); }
        }

        private DateTime SchedulesStartDateTimeConverted
        {
            get { return schedulesStartDateTime; }
        }

        public string SchedulesStartFormatCulture
        {
            // When parsing failed in the constructor this formats DateTime.MinValue.
            get { return SchedulesStartDateTimeConverted.ToString(CultureInfo.CurrentCulture); }
        }

        public string SchedulesName
        {
            get
            {
                // Null or empty names display as a dash.
                if (!String.IsNullOrEmpty(ObjetBinded.SchedulesName))
                    return ObjetBinded.SchedulesName;
                
                return "-";
            }
        }

        public string ProgramName
        {
            get
            {
                if (!String.IsNullOrEmpty(ObjetBinded.ProgramName))
                    return ObjetBinded.ProgramName;

                return "-";
            }
        }

        public string ResultTraduit
        {
            get
            {
                // Unlike the detail view model, OK maps to a text here; unknown results throw.
                switch (ObjetBinded.Result)
                {
                    case EnumResultatLog.OK:
                        return Traduction.rs_OK;

                    case EnumResultatLog.Error:
                        return Traduction.rs_Erreurs;

                    case EnumResultatLog.Problem:
                        return Traduction.rs_Avertissement;

                    default:
                        throw new InterneException(nameof(ObjetBinded.Result));
                }
            }
        }

        public EnumResultatLog ResultBrut
        {
            get { return ObjetBinded.Result; }
        }

        public string LibelleResult
        {
            get
            {
                switch (ObjetBinded.Result)
                {
                    case EnumResultatLog.OK:
                        return Traduction.rs_Succes;

                    case EnumResultatLog.Error:
                        // While the load runs, a placeholder with the plural word is returned
                        // without counting.
                        if (IsChargementDetailEnCours)
                            return "..." + Traduction.rs_Erreurs;

                        // Reading LogsDetails starts the load on first access; only Error entries
                        // count, and 0 or 1 take the singular word, e.g. 3 errors gives "3 " plus
                        // the plural text.
                        int nbErreurs = LogsDetails.Count(t => t.ResultatBrut == EnumResultatLog.Error);
                        return nbErreurs.ToString() + " " + (nbErreurs > 1 ? Traduction.rs_Erreurs : Traduction.rs_Erreur);

                    case EnumResultatLog.Problem:
                        if (IsChargementDetailEnCours)
                            return "..." + Traduction.rs_Alertes;

                        // Same rule for alerts, counting only Problem entries.
                        int nbAlertes = LogsDetails.Count(t => t.ResultatBrut == EnumResultatLog.Problem);
                        return nbAlertes.ToString() + " " + (nbAlertes > 1 ? Traduction.rs_Alertes : Traduction.rs_Alerte);

                    default:
                        throw new InterneException(nameof(ObjetBinded.Result));
                }
            }
        }

        public bool IsChargementDetailEnCours
        {
            get
            {
                return isChargementDetailEnCours;
            }
            set
            {
                // Raises a change notice only when the value actually changes.
                if (value == isChargementDetailEnCours)
                    return;
                isChargementDetailEnCours = value;
                OnPropertyChanged(IsChargementDetailEnCoursName);
            }
        }

        public SelecteurUnique<LogDetailVM> SelecteurDetail
        {
            get { return selecteurDetail; }
        }

        public ObservableCollectionAddRange<LogDetailVM> LogsDetails
        {
            get
            {
                if (logsDetails == null)
                {
                    GetDetailsLogs();
                }
                return logsDetails;
            }
        }

        private void GetDetailsLogs()
        {
            // Assigned before the load so the getter returns this same instance at once and later
            // reads start no second load; results are appended into it afterwards.
            logsDetails = new ObservableCollectionAddRange<LogDetailVM>();

            MyAppDispatcherHelper.BeginInvoquer(async () =>
            {
                try
                {
                    // Set inside the queued work, so the flag turns true only once the dispatcher
                    // runs it.
                    IsChargementDetailEnCours = true;

                    // Scheduled runs are keyed by their scheduled start, other runs by their
                    // actual start.
                    string dateRef = isProgrammation ? SchedulesStartDateTime : StartDateTime;
                    RetourAvecErreur<System.Collections.Generic.List<LogDetail>> retour = await persistance.GetDetailsFromLogAsync(typeLog, dateRef, idFiltre, isProgrammation);
                    if (retour.TryGetRetour(out System.Collections.Generic.List<LogDetail> reponse))
                    {
                        if (reponse.Any())
                        {
                            // The cache is already non-null here, so this only appends to it.
                            LogsDetails.AddRange(reponse.Select(RechercheDetail));
                        }
                    }
                }
                catch (Exception ex) { Journal.EcrireException(ex); }
                finally
                {
                    // Runs after success, failure or an empty response; failures are only logged,
                    // not shown.
                    IsChargementDetailEnCours = false;

                    // The label may have been computed during loading or from an empty list; this
                    // notice makes listeners read it again and recount.
                    OnPropertyChanged(LibelleResultName);
                }
            }, System.Windows.Threading.DispatcherPriority.Send);
        }

        private LogDetailVM RechercheDetail(LogDetail log)
        {
            // The type comes from the record, not the typeLog field; children receive this record
            // as parent, the actual start as timestamp, the filter id and the shared selector, so
            // children of type Log can load their own nested entries.
            return new LogDetailVM(log, ObjetBinded.Type, persistance, this, StartDateTime, idFiltre, isCSVBOM, SelecteurDetail);
        }
    }
}
