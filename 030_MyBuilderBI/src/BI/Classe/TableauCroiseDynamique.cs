/*
 * Describes one pivot table to build from a report: its name, source zone, destination cell and
 * the field lists for rows, columns, indicators and slicers. Slicer position and size are copied
 * from the report's general properties when the object is built. The totals, indicator and label
 * flags instead read the report each time they are asked, so later report changes show up only in
 * those. The field lists start empty and are filled in place by callers.
 */
using System.Collections.Generic;
using MyBuilder.BI.BI.Base;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.BI.Interface;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.BI.BI.Classe
{
    public sealed class TableauCroiseDynamique : ITableauCroiseDynamique
    {
        readonly ReportExecutableBase _report;
        readonly string _nom;

        IMyRange _celluleDestination;
        readonly List<IChampTcd> _champsLigne;
        readonly List<IChampTcd> _champsColonne;
        readonly List<IChampTcd> _champsIndicateur;
        readonly List<IChampSegment> _champsSegment;
        readonly bool _isSegmentEnHaut;
        readonly int _hauteurSegment;
        readonly int _largeurSegment;
        bool? _isSousTotauxHaut;

        public TableauCroiseDynamique(string nom, ReportExecutableBase report, IMyRange celluleDestination)
        {
            _report = report;
            _nom = nom;
            CelluleDestination = celluleDestination;
            // Each list starts empty; the getters hand out these same objects, so callers add
            // fields to them directly.
            _champsLigne = [];
            _champsColonne = [];
            _champsIndicateur = [];
            _champsSegment = [];
            // Null leaves the subtotal position undecided until a caller sets it.
            IsSousTotauxHaut = null;
            // A snapshot of the slicer layout taken at construction; later changes to the report
            // do not reach these three fields.
            _isSegmentEnHaut = report.ProprieteGenerale.PositionSegment == EnumPositionSegment.EnHaut;
            _hauteurSegment = report.ProprieteGenerale.HauteurSegment;
            _largeurSegment = report.ProprieteGenerale.LargeurSegment;
        }

        public string ZoneSource => _report.ProprieteGenerale.NomZoneReport;

        public string Nom => _nom;

        public IMyRange CelluleDestination
        {
            get => _celluleDestination;
            set => _celluleDestination = value;
        }

        public List<IChampTcd> ChampsLigne => _champsLigne;

        public List<IChampTcd> ChampsColonne => _champsColonne;

        public List<IChampTcd> ChampsIndicateur => _champsIndicateur;

        public List<IChampSegment> ChampsSegment => _champsSegment;

        public bool IsSegmentEnHaut => _isSegmentEnHaut;

        public int HauteurSegment => _hauteurSegment;

        public int LargeurSegment => _largeurSegment;

        public bool IsTableauCroise => _report.TypeReport == EnumTypeReport.TableauCroise;

        /// <summary>
        /// Row totals exist when the report's row total list has at least one entry; the column
        /// variant below works the same way.
        /// </summary>
        public bool IsTotauxLigne => _report.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Count != 0;

        public bool IsTotauxColonne => _report.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Count != 0;

        public bool? IsSousTotauxHaut
        {
            get => _isSousTotauxHaut;
            set => _isSousTotauxHaut = value;
        }

        public bool IsIndicateurEnAmont => _report.ProprieteTableauCroise.IsPositionIndicateurAmont;

        public bool IsIndicateurEnLigne => _report.ProprieteGenerale.AlignementIndicateur == EnumAlignementIndicateur.Ligne;

        /// <summary>
        /// True when either the column labels or the row labels are shown.
        /// </summary>
        public bool IsLibelleDimension => _report.ProprieteTableauCroise.IsAfficheLibelleColonne || _report.ProprieteTableauCroise.IsAfficheLibelleLigne;
    }
}
