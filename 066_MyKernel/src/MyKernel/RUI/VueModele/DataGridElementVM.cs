/*
 * Wraps one grid cell value with its persisted point and a shared StructureExcel. It answers from
 * that structure's cell lists whether the cell is greyed, is an indicator, or which flag it
 * carries. Only the suggested-indicator state is stored in the element. The other states are
 * recomputed on each read, so the two Notify methods are what push a structure change to bound
 * views.
 */
using System.Diagnostics;
using System.Linq;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.MyEnum;

namespace MyKernel.RUI.VueModele
{
    [DebuggerDisplay("Valeur = {Valeur}, X = {Coordonnees.X}, Y = {Coordonnees.Y}")]
    public sealed class DataGridElementVM : SelectedSimpleBaseVM
    {
        /// <summary>
        /// Shared layout whose cell lists decide IsGrised, IsIndicateur and GetFlagExcel; the
        /// element keeps none of those flags itself.
        /// </summary>
        private readonly StructureExcel structure;
        private readonly object value;
        private readonly PointPersistant coordonnee;
        private bool indicateurSuggered;
        internal static readonly string IndicateurSuggeredPropertyName;
        internal static readonly string GrisedPropertyName;
        internal static readonly string IndicateurPropertyName;

        public DataGridElementVM(object value, PointPersistant pp, StructureExcel structure)
        {
            this.structure = structure;
            coordonnee = pp;
            this.value = value;
        }

        /// <summary>
        /// Property names are resolved once per type from member expressions, so every instance
        /// raises notifications with the same strings.
        /// </summary>
        static DataGridElementVM()
        {
            IndicateurSuggeredPropertyName = ReflexionHelper<DataGridElementVM>.GetNomMembreAvecAjout(p => p.IsIndicateurSuggered);
            GrisedPropertyName = ReflexionHelper<DataGridElementVM>.GetNomMembreAvecAjout(p => p.IsGrised);
            IndicateurPropertyName = ReflexionHelper<DataGridElementVM>.GetNomMembreAvecAjout(p => p.IsIndicateur);
        }

        internal object GetDataValue()
        {
            return value;
        }

        internal PointPersistant GetPoint()
        {
            return coordonnee;
        }

        internal string GetPointName()
        {
            return GetPoint().Nom;
        }

        public bool IsIndicateurSuggered
        {
            get => indicateurSuggered;
            // Raises the notification on every assignment, even when the value is unchanged.
            set
            {
                indicateurSuggered = value;
                OnPropertyChanged(IndicateurSuggeredPropertyName);
            }
        }

        /// <summary>
        /// Computed on each read from the structure and has no setter, so a bound view refreshes
        /// only when NotifyGrisedChanged is called.
        /// </summary>
        public bool IsGrised => structure.CellulesGrised.ContientPoint(GetPoint());

        public bool IsIndicateur => structure.CellulesFlagIndicateur.Contains(GetPoint());

        /// <summary>
        /// Checks the lists in a fixed order and returns the first match. A point in both
        /// CellulesFlagColonne and CellulesFlagIndicateur yields DimensionColonne, and a point in
        /// none of them yields Aucun.
        /// </summary>
        internal EnumFlagExcel GetFlagExcel()
        {
            if (structure.CellulesFlagColonne.Any(e => e.Equals(GetPoint())))
            {
                return EnumFlagExcel.DimensionColonne;
            }

            if (structure.CellulesFlagLigne.Any(e => e.Equals(GetPoint())))
            {
                return EnumFlagExcel.DimensionLigne;
            }

            if (structure.CellulesFlagIndicateur.Any(e => e.Equals(GetPoint())))
            {
                return EnumFlagExcel.Indicateur;
            }

            if (structure.CellulesGrised.Any(e => e.Equals(GetPoint())))
            {
                return EnumFlagExcel.Grised;
            }

            return EnumFlagExcel.Aucun;
        }

        internal void NotifyGrisedChanged()
        {
            OnPropertyChanged(GrisedPropertyName);
        }

        internal void NotifyIndicateurChanged()
        {
            OnPropertyChanged(IndicateurPropertyName);
        }
    }
}
