using System;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Moteur;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.Service;
using MyException.FW.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.Engine.Processus
{
    /// <summary>
    /// Le tableau mis en forme d'une exécution, que la création de tableau (CreationTableau) demande : les tableaux
    /// calculés (un par valeur de rupture) passés à la mise en forme, dans le format du report (listing ou tableau
    /// croisé) ; la première erreur arrête.
    /// </summary>
    public partial class ProcessusTableau
    {
        internal RetourAvecListErreurEtWarnings<RetourTableauTableur> CreerRetourTableur(EnumTableur tableur, DateTime? dateHorodate, RecuperateurValeurs recuperateur, bool isZoom, bool isViderReport)
        {
            RetourAvecErreur<System.Collections.Generic.List<Moteur.Tableau>> tableaux = CreerSousTableau(isViderReport, recuperateur, isZoom, true, false);
            if (!tableaux.IsOperationReussie)
                return new RetourAvecListErreurEtWarnings<RetourTableauTableur>(tableaux);

            var miseEnForme = new ReportMiseEnForme(_Report, (disposition, fusionneur) => GetFormatReport(disposition));
            var fusionneurFormat = new FusionneurFormat();
            var retour = new RetourAvecListErreurEtWarnings<RetourTableauTableur>(new RetourTableauTableur(), false);
            bool premier = true;
            foreach (Moteur.Tableau tableau in tableaux.Retour)
            {
                RetourAvecListErreurEtWarnings<MyKernel.BI.Moteur.Classe.TableauTableurAvecRupture> tableauTableur = MoteurMiseEnForme<Cellule>.ExecuteMiseEnForme(tableur, tableau, miseEnForme, premier, dateHorodate, fusionneurFormat, _FiltreWherePourExecution, _Report.FiltreHaving);
                retour.Warnings.AddRange(tableauTableur.Warnings);
                if (!tableauTableur.IsOperationReussie)
                    return new RetourAvecListErreurEtWarnings<RetourTableauTableur>(tableauTableur);
                retour.Retour.GetTableaux().Add(tableauTableur.Retour);
                premier = false;
            }
            return retour;
        }

        private IReadOnlyFormat GetFormatReport(EnumDisposition disposition)
        {
            if (_Report is IFormatTableauCroiseOwner croise)
                return croise.FormatTableauCroise.GetFormat(disposition);
            return (_Report as IFormatListingOwner)?.FormatListing.GetFormat(disposition);
        }
    }
}
