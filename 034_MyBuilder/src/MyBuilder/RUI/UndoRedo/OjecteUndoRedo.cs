/*
 * Two reversible editing actions on a report's fields, each with a forward step, a reverse step,
 * an "is useful" test and a label. AjouterChampDansListe puts a field into a field list under a
 * new function. For a sub-report that is not a KPI one, it also keeps a matching complement entry
 * in the final report's complement group, handled in its Post steps together with the
 * required-field rule. ChangerProprieteAlertes takes a snapshot of a field's alerts and display
 * flag when it is built, and builds the replacement alerts from the edit form at the same time.
 * Both capture every value they need in the constructor, so the later steps only reapply stored
 * state.
 */
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Client;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Struct;
using MyBuilder.RUI.VueModele;
using MyCore.FW;
using MyCore.FW.Helper;
using MyCore.FW.IO;
using MyCore.FW.Interface;
using MyCore.FW.IO.Zip;
using GalroVik.RUI.VueModele;
using GalroVik.FW;
using GalroVik.RUI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.Engine;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.DC;
using MyOffice.FW;
using MyPersistance.FW;
using MyTableur.FW.FW;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using MyException.FW;
using MyKernel.RUI;
using MyException.FW.Exception;
using System.Drawing;
using MyIdentity.BI;
using MyIdentity.BI.BI.DTO;
using System.Linq.Expressions;
using MyFile.Data;


namespace MyBuilder.RUI.UndoRedo
{
    /// <summary>
    /// Adds one field to a field collection as an undoable step, setting its function on the way in
    /// and restoring the previous one on the way out.
    /// </summary>
    public sealed class AjouterChampDansListe : UndoRedoBase
    {
        /// <summary>
        /// The report whose rules are rechecked and whose sub-report status decides whether a
        /// complement entry is kept.
        /// </summary>
        readonly ReportVM reportBinded;
        readonly ChampReportVM champReportVM;
        readonly MyObservableChampReportCollection champReportVMs;
        readonly EnumFonction fonctionInitKielInitialsisation;
        readonly EnumFonction fonctionNext;
        /// <summary>
        /// Position for the insert; -1 means append at the end of the collection.
        /// </summary>
        readonly int indexToAdd;

        /// <summary>
        /// Both stay null unless the report is a sub-report that is not a KPI one, and every use of
        /// them sits behind that same test.
        /// </summary>
        readonly ChampGroupeComplementVM champGroupeComplementVM;
        readonly ChampComplementVM champComplementVM;

        /// <summary>
        /// Adds the field to the list under the given function, at index (-1 appends). In a
        /// sub-report the field also gets its complement in the final report's group of that
        /// sub-report.
        /// </summary>
        public AjouterChampDansListe(ReportVM report, MyObservableChampReportCollection champs, ChampReportVM champ, EnumFonction fonction, int index)
        {
            reportBinded = report;
            champReportVMs = champs;
            champReportVM = champ;
            // The function the field had before the action, read here so that undo can restore it
            // after InternalDo has overwritten it.
            fonctionInitKielInitialsisation = champ.Fonction;
            fonctionNext = fonction;
            indexToAdd = index;
            // The complement entry is built once here, so each redo reinserts the same instance
            // that the previous undo removed.
            if (report.IsSousReport && !report.IsSousReportKPI)
            {
                var complementModele = report.GetReportFinalVM().SelectedComplementModeleVM;
                // Picks, among the selected complement model's destination fields, the group whose
                // identifier equals this sub-report's identifier.
                champGroupeComplementVM = MyKernel.BI.BI.Helper.IdentifiableHelper.GetByIdentifiant(complementModele.ChampsDestinations.OfType<ChampGroupeComplementVM>(), report.Identifiant);
                champComplementVM = new ChampComplementVM(champ.ObjetBinded, complementModele, null) { Parent = champGroupeComplementVM };
            }
        }

        protected override void InternalDo()
        {
            // The function is assigned and the fields are sorted before the field enters the
            // collection, so it is added already carrying its new function.
            champReportVM.Fonction = fonctionNext;
            champReportVM.TrierChamps();

            if (indexToAdd == -1)
                champReportVMs.Add(champReportVM);
            else
                champReportVMs.Insert(indexToAdd, champReportVM);

            // Rules are optional: when GetReportRules returns null, the check is skipped.
            reportBinded.GetReportRules()?.Verifier();
        }
        protected override void InternalPostDo()
        {
            base.InternalPostDo();

            if (reportBinded.IsSousReport && !reportBinded.IsSousReportKPI)
            {
                // The complement's position is the field's index in the report's field list as
                // returned by GetChampsReport with these flags. For example, a field found at
                // index 2 there puts its complement at index 2 of the group list, so both lists
                // stay in the same order.
                int indexEnMesure = reportBinded.GetChampsReport(true, false, true).MyIndexOf(champReportVM);
                champGroupeComplementVM.Liste.Insert(indexEnMesure, champComplementVM);
            }

            // The required-field rule is rechecked after the complement list is updated, in both
            // this step and its undo counterpart.
            reportBinded.RegleChampsNecessaires.Verifier();
        }
        protected override void InternalPostUnDo()
        {
            base.InternalPostUnDo();

            if (reportBinded.IsSousReport && !reportBinded.IsSousReportKPI)
            {
                // Removes the instance created in the constructor, which reverses the insert made
                // in InternalPostDo.
                champGroupeComplementVM.Liste.Remove(champComplementVM);
            }

            reportBinded.RegleChampsNecessaires.Verifier();
        }
        /// <summary>
        /// Reverses InternalDo: the old function is restored, the fields are re-sorted, and the
        /// field is removed by reference, whatever index it was inserted at.
        /// </summary>
        protected override void InternalUnDo()
        {
            champReportVM.Fonction = fonctionInitKielInitialsisation;
            champReportVM.TrierChamps();
            champReportVMs.Remove(champReportVM);
            reportBinded.GetReportRules()?.Verifier();
        }
        /// <summary>
        /// Adding a field always counts as a change, so this step is never discarded as a no-op.
        /// </summary>
        protected override bool InternalIsUtile()
        {
            return true;
        }

        /// <summary>
        /// The label shown for this step is built from the added field's name.
        /// </summary>
        public override string GetLibelle() { return string.Format(Traduction.rs_AjouterChampListing, champReportVM.Nom); }

    }
    /// <summary>
    /// Replaces all alerts of a field in one reversible step, together with the flag that shows
    /// alert values.
    /// </summary>
    public class ChangerProprieteAlertes : UndoRedoBase
    {
        readonly ChampReportVM champReportVM;
        /// <summary>
        /// A copy of the field's alert list taken at construction. ToList makes a new list, so the
        /// later Clear on the field's own collection does not empty this snapshot.
        /// </summary>
        protected readonly List<Alerte> _AlertesInitiales;
        /// <summary>
        /// The alerts built from the form; the same objects are put back on every redo.
        /// </summary>
        protected readonly List<Alerte> _AlertesFinales;
        private readonly bool isAfficherValeurAlertesInitial;
        private readonly bool isAfficherValeurAlertesFinal;

        internal protected ChangerProprieteAlertes(ChampReportVM champReportVM, ProprieteAlertesDC proprieteAlertesDC) : base()
        {
            this.champReportVM = champReportVM;
            this._AlertesInitiales = champReportVM.ObjetBinded.Alertes.ToList();
            this._AlertesFinales = new List<Alerte>();

            foreach (var alerteVM in proprieteAlertesDC.Alertes)
            {
                // Each form entry yields a fresh alert from the factory, bound to the field's
                // underlying object, and its properties are then filled from that entry.
                var alerte = FabriqueAlerte.Fabriquer<Alerte>(champReportVM.ObjetBinded);
                SetProprietesAlerte(alerteVM, alerte);
                _AlertesFinales.Add(alerte);
            }

            // The display flag is captured before and after, so do and undo can each set it
            // directly.
            isAfficherValeurAlertesInitial = champReportVM.ObjetBinded.IsAfficherValeurAlertes;
            isAfficherValeurAlertesFinal = proprieteAlertesDC.IsAfficherValeur;
        }

        /// <summary>
        /// Copies one form entry into an alert. It is virtual, so derived classes can change the
        /// mapping.
        /// </summary>
        protected virtual void SetProprietesAlerte(AlerteVM alerteVM, Alerte alerte)
        {
            alerte.TypeAlerteAvancee = alerteVM.SelectedTypeAlerte.Valeur;
            alerte.AppliqueA = alerteVM.AppliquerA.Valeur;
            alerte.Detail1 = alerteVM.Valeur;
            alerte.Detail2 = alerteVM.Valeur2;
            alerte.IsAfficherEntete = alerteVM.IsAfficherEntete;
            alerte.FormatAvanced = (int)alerteVM.FormatExcel.Valeur;

            //Report Builder
            if (alerte.Champ.Owner is ReportBuilder)
            {
                // The colour is rebuilt from the format's A, R, G and B components. If the parent
                // format defines the same colour, null is stored so that the alert inherits it.
                // For example, choosing red under a red parent stores null, while choosing blue
                // stores an explicit blue.
                Color color = Color.FromArgb(alerteVM.GetFormatAlerte().BackColor.A, alerteVM.GetFormatAlerte().BackColor.R, alerteVM.GetFormatAlerte().BackColor.G, alerteVM.GetFormatAlerte().BackColor.B);
                if (alerteVM.GetFormatAlerte().GetFormatParent() != null && alerteVM.GetFormatAlerte().GetFormatParent().BackColor != null && color == alerteVM.GetFormatAlerte().GetFormatParent().BackColor)
                    alerte.FormatAlerte.BackColor = null;
                else
                    alerte.FormatAlerte.BackColor = color;

                color = Color.FromArgb(alerteVM.GetFormatAlerte().ForeColor.A, alerteVM.GetFormatAlerte().ForeColor.R, alerteVM.GetFormatAlerte().ForeColor.G, alerteVM.GetFormatAlerte().ForeColor.B);
                if (alerteVM.GetFormatAlerte().GetFormatParent() != null && alerteVM.GetFormatAlerte().GetFormatParent().ForeColor != null && color == alerteVM.GetFormatAlerte().GetFormatParent().ForeColor)
                    alerte.FormatAlerte.ForeColor = null;
                else
                    alerte.FormatAlerte.ForeColor = color;

                // Bold, italic and underline follow the same inherit-or-override rule: a value
                // equal to a non-null parent value is stored as null.
                if (alerteVM.GetFormatAlerte().GetFormatParent() != null && alerteVM.GetFormatAlerte().GetFormatParent().IsGras != null && alerteVM.GetFormatAlerte().IsGras == alerteVM.GetFormatAlerte().GetFormatParent().IsGras)
                    alerte.FormatAlerte.IsGras = null;
                else
                    alerte.FormatAlerte.IsGras = alerteVM.GetFormatAlerte().IsGras;

                if (alerteVM.GetFormatAlerte().GetFormatParent() != null && alerteVM.GetFormatAlerte().GetFormatParent().IsItalic != null && alerteVM.GetFormatAlerte().IsItalic == alerteVM.GetFormatAlerte().GetFormatParent().IsItalic)
                    alerte.FormatAlerte.IsItalic = null;
                else
                    alerte.FormatAlerte.IsItalic = alerteVM.GetFormatAlerte().IsItalic;

                if (alerteVM.GetFormatAlerte().GetFormatParent() != null && alerteVM.GetFormatAlerte().GetFormatParent().IsSouligne != null && alerteVM.GetFormatAlerte().IsSouligne == alerteVM.GetFormatAlerte().GetFormatParent().IsSouligne)
                    alerte.FormatAlerte.IsSouligne = null;
                else
                    alerte.FormatAlerte.IsSouligne = alerteVM.GetFormatAlerte().IsSouligne;

                // Automatic format and icon inversion are set only when the field belongs to a
                // ReportBuilder; for other owners, the alert keeps what the factory gave it.
                alerte.IsFormatAutomatique = alerteVM.IsFormatAutomatique;
                alerte.IsInverseIcone = alerteVM.IsInverseIcone;
            }

            // Each of the four properties gets its operator, icon type and value label from the
            // matching getter of the form entry.
            alerte.Propriete1.Operateur = alerteVM.GetOperateur1();
            alerte.Propriete2.Operateur = alerteVM.GetOperateur2();
            alerte.Propriete3.Operateur = alerteVM.GetOperateur3();
            alerte.Propriete4.Operateur = alerteVM.GetOperateur4();
            alerte.Propriete1.Type = alerteVM.GetTypeIcone1();
            alerte.Propriete2.Type = alerteVM.GetTypeIcone2();
            alerte.Propriete3.Type = alerteVM.GetTypeIcone3();
            alerte.Propriete4.Type = alerteVM.GetTypeIcone4();
            alerte.Propriete1.Valeur = alerteVM.GetLibelleValeurIcone1();
            alerte.Propriete2.Valeur = alerteVM.GetLibelleValeurIcone2();
            alerte.Propriete3.Valeur = alerteVM.GetLibelleValeurIcone3();
            alerte.Propriete4.Valeur = alerteVM.GetLibelleValeurIcone4();

            // For date and numeric alert types, Detail1 is replaced by the selection cast to int
            // and written as text, which overrides the Valeur copied above.
            if (alerteVM.SelectedTypeAlerte.Valeur == EnumAlerteAvanced.Date)
                alerte.Detail1 = ((int)alerteVM.DateSelected.Valeur).ToString();

            if (alerteVM.SelectedTypeAlerte.Valeur == EnumAlerteAvanced.Numerique)
                alerte.Detail1 = ((int)alerteVM.DoubleSelected.Valeur).ToString();
        }
        /// <summary>
        /// The field's collection is cleared and refilled rather than replaced, so the field keeps
        /// the same collection object. VerifierAlerte runs only after both the alerts and the flag
        /// are in place.
        /// </summary>
        protected override void InternalDo()
        {
            champReportVM.ObjetBinded.Alertes.Clear();
            champReportVM.ObjetBinded.Alertes.AddRange(_AlertesFinales);
            champReportVM.ObjetBinded.IsAfficherValeurAlertes = isAfficherValeurAlertesFinal;
            champReportVM.VerifierAlerte();
        }
        /// <summary>
        /// Restores the snapshot and the flag taken in the constructor, then rechecks the alerts.
        /// </summary>
        protected override void InternalUnDo()
        {
            champReportVM.ObjetBinded.Alertes.Clear();
            champReportVM.ObjetBinded.Alertes.AddRange(_AlertesInitiales);
            champReportVM.ObjetBinded.IsAfficherValeurAlertes = isAfficherValeurAlertesInitial;
            champReportVM.VerifierAlerte();
        }
        /// <summary>
        /// Reports a change when the flag differs, when the counts differ, or when any compared
        /// property differs at the same position. Order matters: the same alerts in another order
        /// count as a change.
        /// </summary>
        protected override bool InternalIsUtile()
        {
            if (isAfficherValeurAlertesInitial != isAfficherValeurAlertesFinal)
                return true;

            // Counts are compared first, so indexing both lists with i below stays in range.
            if (_AlertesFinales.Count != _AlertesInitiales.Count)
                return true;

            // Each pair is checked property by property, and the method returns true at the first
            // mismatch.
            for (int i = 0; i < _AlertesFinales.Count; i++)
            {
                if (_AlertesInitiales[i].TypeAlerteAvancee != _AlertesFinales[i].TypeAlerteAvancee)
                    return true;

                if (_AlertesInitiales[i].AppliqueA != _AlertesFinales[i].AppliqueA)
                    return true;

                if (_AlertesInitiales[i].Detail1 != _AlertesFinales[i].Detail1)
                    return true;

                if (_AlertesInitiales[i].Detail2 != _AlertesFinales[i].Detail2)
                    return true;

                if (_AlertesInitiales[i].IsAfficherValeur != _AlertesFinales[i].IsAfficherValeur)
                    return true;

                if (_AlertesInitiales[i].IsAfficherEntete != _AlertesFinales[i].IsAfficherEntete)
                    return true;

                if (_AlertesInitiales[i].FormatAvanced != _AlertesFinales[i].FormatAvanced)
                    return true;

                if (!_AlertesInitiales[i].Format.BackColor.Equals(_AlertesFinales[i].Format.BackColor))
                    return true;

                if (!_AlertesInitiales[i].Format.ForeColor.Equals(_AlertesFinales[i].Format.ForeColor))
                    return true;

                if (!_AlertesInitiales[i].Format.IsGras.Equals(_AlertesFinales[i].Format.IsGras))
                    return true;

                if (!_AlertesInitiales[i].Format.IsItalic.Equals(_AlertesFinales[i].Format.IsItalic))
                    return true;

                if (!_AlertesInitiales[i].Format.IsSouligne.Equals(_AlertesFinales[i].Format.IsSouligne))
                    return true;

                if (_AlertesInitiales[i].IsFormatAutomatique != _AlertesFinales[i].IsFormatAutomatique)
                    return true;

                if (_AlertesInitiales[i].IsInverseIcone != _AlertesFinales[i].IsInverseIcone)
                    return true;

                if (_AlertesInitiales[i].Propriete1.Operateur != _AlertesFinales[i].Propriete1.Operateur)
                    return true;

                if (_AlertesInitiales[i].Propriete2.Operateur != _AlertesFinales[i].Propriete2.Operateur)
                    return true;

                if (_AlertesInitiales[i].Propriete3.Operateur != _AlertesFinales[i].Propriete3.Operateur)
                    return true;

                if (_AlertesInitiales[i].Propriete4.Operateur != _AlertesFinales[i].Propriete4.Operateur)
                    return true;

                if (_AlertesInitiales[i].Propriete1.Type != _AlertesFinales[i].Propriete1.Type)
                    return true;

                if (_AlertesInitiales[i].Propriete2.Type != _AlertesFinales[i].Propriete2.Type)
                    return true;

                if (_AlertesInitiales[i].Propriete3.Type != _AlertesFinales[i].Propriete3.Type)
                    return true;

                if (_AlertesInitiales[i].Propriete4.Type != _AlertesFinales[i].Propriete4.Type)
                    return true;

                if (_AlertesInitiales[i].Propriete1.Valeur != _AlertesFinales[i].Propriete1.Valeur)
                    return true;

                if (_AlertesInitiales[i].Propriete2.Valeur != _AlertesFinales[i].Propriete2.Valeur)
                    return true;

                if (_AlertesInitiales[i].Propriete3.Valeur != _AlertesFinales[i].Propriete3.Valeur)
                    return true;

                if (_AlertesInitiales[i].Propriete4.Valeur != _AlertesFinales[i].Propriete4.Valeur)
                    return true;
            }
            // Reached only when every compared property matches at every position, so applying
            // this step would change nothing.
            return false;
        }

        /// <summary>
        /// The label shown for this step is built from the edited field's name.
        /// </summary>
        public override string GetLibelle() { return string.Format(Traduction.rs_ModificationAlertesChampX, champReportVM.Nom); }
    }

}
