/*
 * Wraps one log detail entry for display, translating its result and offering a command that
 * fetches the entry's error records and shows them in a separate window or a message. Entries
 * built with a detail selector and of type Log can lazily load nested child entries through
 * Details; the children they build get no selector and no identifier, so nesting stops there. The
 * persistence object, parent launch record and timestamp given to the constructor are reused by
 * the error lookup and passed on to children.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.Vue.Fenetres;
using MyTranslation.FW;
using System;
using System.Linq;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele
{
    public sealed class LogDetailVM : SelectedBaseVM<LogDetail>
    {
        private readonly EnumTypeLog typeLog;
        private readonly PersistanceMySystemClientProgramation persistance;
        private readonly string utcDateTime;
        /// <summary>
        /// Filter identifier sent with the nested-entry query; children built by RechercheDetail
        /// receive null here.
        /// </summary>
        private readonly string identifiantOfLogCourant;
        private readonly bool isExportCSVBOM;
        private readonly LogHistoriqueLancementVM logParent;
        /// <summary>
        /// Null for children built by RechercheDetail, and GetDetailsLogs does nothing without it.
        /// </summary>
        private readonly SelecteurUnique<LogDetailVM> selecteurDetail;
        public static readonly string NomObjetName;

        private ObservableCollectionAddRange<LogDetailVM> logDetails;
        private ICommand detailErreurCommand;


        internal LogDetailVM(LogDetail objetBinded, EnumTypeLog typeLog, PersistanceMySystemClientProgramation persistance, LogHistoriqueLancementVM logParent, string utcDateTime, string identifiantOfLogCourant, bool isExportCSVBOM, SelecteurUnique<LogDetailVM> selecteurDetail = null)
            : base(objetBinded, selecteurDetail)
        {
            this.typeLog = typeLog;
            this.persistance = persistance;
            this.utcDateTime = utcDateTime;
            this.identifiantOfLogCourant = identifiantOfLogCourant;
            this.isExportCSVBOM = isExportCSVBOM;
            this.logParent = logParent;
            this.selecteurDetail = selecteurDetail;
        }

        static LogDetailVM()
        {
            // Computed once for the type by the reflection helper from the NomObjet expression.
            NomObjetName = ReflexionHelper<LogDetailVM>.GetNomMembreAvecAjout(t => t.NomObjet);
        }

        public EnumTypeLog TypeLog
        {
            get { return ObjetBinded.Type; }
        }

        public string NomObjet
        {
            get { return ObjetBinded.NomObjet; }
        }

        public EnumResultatLog ResultatBrut
        {
            get { return ObjetBinded.Resultat; }
        }

        public string ResultatTraduit
        {
            get
            {
                // OK yields null rather than a text, and any value outside the three handled
                // results throws.
                switch (ObjetBinded.Resultat)
                {
                    case EnumResultatLog.OK:
                        return null;

                    case EnumResultatLog.Error:
                        return Traduction.rs_Erreurs;

                    case EnumResultatLog.Problem:
                        return Traduction.rs_Avertissement;

                    default:
                        throw new InterneException(nameof(ObjetBinded.Resultat));
                }
            }
        }

        public bool IsErreurOuProbleme
        {
            get { return ObjetBinded.Resultat.IsIn(EnumResultatLog.Error, EnumResultatLog.Problem); }
        }

        public ObservableCollectionAddRange<LogDetailVM> Details
        {
            get
            {
                // The load runs only while the cache is null; the collection is assigned after an
                // awaited call, so this read can still return null, and a load that fails or finds
                // nothing leaves it null so a later read queues it again.
                if (logDetails == null)
                {
                    GetDetailsLogs();
                }
                return logDetails;
            }
        }

        public ICommand DetailErreurCommand
        {
            // Created on first read and reused afterwards.
            get { return detailErreurCommand ?? (detailErreurCommand = new DelegateCommand(SetDetailErreurs)); }
        }

        private void SetDetailErreurs()
        {
            // Without persistence the command has no effect.
            if (persistance == null)
                return;

            // The wait cursor spans this synchronous query, keyed by the stored timestamp plus
            // this entry's identifier and name.
            WindowHelper.SetCursorWait();
            RetourAvecErreur<System.Collections.Generic.List<LogDetailErreur>> retour = persistance.GetDetailErreursOfObjetFromLog(TypeLog, utcDateTime, ObjetBinded.Identifiant, NomObjet);
            WindowHelper.SetCursorNull();

            if (retour.IsOperationReussie)
            {
                // A successful but empty result shows a warning instead of an empty window; the
                // window takes launcher id and name from the parent launch record.
                if (retour.Retour.Any())
                    WindowManager.ShowWindow(new FormLogDetailErreur(TypeLog, retour.Retour, logParent.ObjetBinded.LauncherId, logParent.ObjetBinded.LauncherName, isExportCSVBOM));
                else
                    Prompt.ShowMessage(Traduction.rs_AucunDetailErreurDisponible, GalroVik.FW.MyEnum.EnumCustomDialogIcons.Warning);
            }
            else
            {
                Prompt.ShowRetourAvecErreur(retour);
            }
        }

        private void GetDetailsLogs()
        {
            // Only entries holding a selector and of type Log load nested entries; otherwise the
            // cache stays null.
            if (selecteurDetail != null)
            {
                if (typeLog == EnumTypeLog.Log)
                {
                    // Queued on the dispatcher at Send priority; any exception is logged and also
                    // shown to the user.
                    MyAppDispatcherHelper.BeginInvoquer(async () =>
                    {
                        try
                        {
                            // Keyed by this entry's own start date rather than the stored
                            // timestamp, with false as the last argument.
                            RetourAvecErreur<System.Collections.Generic.List<LogDetail>> retour = await persistance.GetDetailsFromLogAsync(typeLog, ObjetBinded.DateDebut, identifiantOfLogCourant, false);
                            if (retour.TryGetRetour(out System.Collections.Generic.List<LogDetail> reponse))
                            {
                                if (reponse.Any())
                                {
                                    logDetails = new ObservableCollectionAddRange<LogDetailVM>(reponse.Select(RechercheDetail));
                                }
                            }
                        }
                        catch (Exception ex) { Journal.EcrireException(ex); Prompt.ShowException(ex); }
                    }, System.Windows.Threading.DispatcherPriority.Send);
                }
            }
        }

        private LogDetailVM RechercheDetail(LogDetail log)
        {
            // Children get this entry's start date as timestamp, no identifier and no selector, so
            // their own Details never loads.
            return new LogDetailVM(log, typeLog, persistance, logParent, ObjetBinded.DateDebut, null, isExportCSVBOM, null);
        }
    }
}
