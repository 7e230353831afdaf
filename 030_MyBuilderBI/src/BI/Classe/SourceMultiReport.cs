/*
 * Acts as the source of a multi-report, which has no file or data source of its own: it wraps a
 * model in a ComplementModele, gives that model to the report, and answers user and project
 * queries from the report's sub-reports. A shared value is returned only when all sub-reports
 * agree on one, and null otherwise.
 */
namespace MyBuilder.BI.BI.Classe
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using MyException.FW.Classe;

    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.Moteur.Classe.Zoom;
    using MyKernel.BI.Securite.Classe;
    using MyKernel.BI.Soumission.Interface;
    using BI.Zoom;

    public sealed class SourceMultiReport : SourceReportBase
    {
        private readonly ComplementModele _complement;

        internal SourceMultiReport(ReportExecutableBase report, IModeleSource modele) : base(report)
        {
            _complement = new ComplementModele(modele);

            // With a report, its Modele is replaced by the wrapped model, so report and source
            // share one model; a null report is skipped.
            if (Report != null)
            {
                Report.Modele = ComplementModele.Modele;
            }
        }

        /// <summary>
        /// Defaults the model to a ModeleMultiReport built from the same report.
        /// </summary>
        public SourceMultiReport(ReportExecutableBase report) : this(report, new ModeleMultiReport(report))
        {
            
        }
        
        public override string Nom => string.Empty;

        public ComplementModele ComplementModele => _complement;

        /// <summary>
        /// The argument is ignored, so every model gets the same complement.
        /// </summary>
        public override ComplementModele GetComplementModele(IModeleSource modele)
        {
            return ComplementModele;
        }

        internal override GestionnaireFichierSource GetGestionnaireFichier()
        {
            return null;
        }
        
        public override ExecutionZoomBase GetExecutionZoom(IModeleSource modele)
        {
            return new ExecutionZoomMultiReport();
        }

        public override Utilisateur GetUtilisateurLogged()
        {
            // Example: three sub-reports on two distinct sources give null, and all on one source
            // give that source's user; no sub-reports also give null, since the distinct count is
            // zero.
            return Report.SousReportList.Select(sousRep => sousRep.Source).Distinct().Count() ==
                   1
                       ? Report.SousReportList[0].Source?.GetUtilisateurLogged()
                       : null;
        }

        public override GestionUtilisateurs GetGestionUtilisateurs()
        {
            return Report.SousReportList.Select(sousRep => sousRep.Source).Distinct().Count() ==
                   1
                       ? Report.SousReportList[0].Source?.GetGestionUtilisateurs()
                       : null;
        }

        public IEnumerable<Projet> GetProjetsSousReport()
        {
            return Report.SousReportList.Select(sousRep => sousRep.GetProjet());
        }

        public Projet GetProjetCommunSousReports()
        {
            var listProjets = GetProjetsSousReport().ToList();

            // Null unless all sub-report projects are equal; an empty list gives null too.
            if (listProjets.Distinct().Count() != 1)
                return null;

            return listProjets.First();
        }

        public override SourceBase GetSource()
        {
            return null;
        }

        public override RetourAvecErreur IsValide()
        {
            return null;
        }

        public override bool IsMultiReport { get { return true; } }

        public override bool IsMySystem { get { return false; } }
    }
}
