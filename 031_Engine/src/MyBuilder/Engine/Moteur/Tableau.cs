/*
 * Holds a report table: its root total cell, a break value, and in some cases the flat list of
 * detail records it was built from. One constructor wraps an existing total cell and keeps no
 * list. The other copies the records and seeds the total cell with the first one. Two doubles are
 * stored through the GetRatio/SetRatio and GetOffset/SetOffset pairs.
 */
using System.Collections.Generic;
using System.Linq;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.Moteur.Interface;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.Execution.Classe;
using MyTableur.FW.FW.Classe;

namespace MyBuilder.Engine.Moteur
{
    public sealed partial class Tableau : ICrossTabTotals<Cellule>
    {
        internal static readonly bool IsEnabled = true;
        private readonly Cellule celluletotale;
        private readonly ValeurRupture valeurRupture;
        private readonly List<Enregistrement> enregistrements;
        private double distanceMin;
        private double distanceMax;

        internal Tableau(Cellule celluleTotale, ValeurRupture valeurRupture)
        {
            this.celluletotale = celluleTotale;
            this.enregistrements = null;
            this.valeurRupture = valeurRupture;
        }

        /// <summary>
        /// The records are materialised once with ToList; empty input gives a total cell built with
        /// a null record.
        /// </summary>
        internal Tableau(IEnumerable<Enregistrement> enregistrements, EnumTypeReport type, ValeurRupture valeurRupture)
        {
            this.enregistrements = enregistrements.ToList();
            var enregistrement = this.enregistrements.Count > 0 ? this.enregistrements[0] : null;
            this.celluletotale = new Cellule(type, enregistrement);
            this.valeurRupture = valeurRupture;
        }

        public Cellule CelluleTotale => this.celluletotale;

        public ValeurRupture ValeurRupture => this.valeurRupture;


        /// <summary>
        /// Retourne toutes les lignes de détails du tableau
        /// </summary>
        /// <returns>Objet IEnumerable d'Enregistrement</returns>
        public IEnumerable<Enregistrement> GetTousLesEnregistrements()
        {
            // Tables built from a total cell have no list, so records are gathered recursively
            // from the detail cells.
            if (this.enregistrements != null)
                return this.enregistrements;
            return this.celluletotale.GetCelluleDetaileListRecurisvement().SelectMany(x => x.Enregistrements);
        }


        internal IEnumerable<Cellule> GetCellsWithTotal()
        {
            // The total cell is placed first, ahead of the detail cells.
            return this.celluletotale.GetCelluleDetaileListRecurisvement(false).AjouterEnPremier(this.CelluleTotale);
        }

        /// <summary>
        /// GetRatio reads distanceMin, which SetRatio writes; GetOffset and SetOffset work on
        /// distanceMax.
        /// </summary>
        internal double GetRatio()
        {
            return this.distanceMin;
        }

        internal void SetRatio(double value)
        {
            this.distanceMin = value;
        }

        internal double GetOffset()
        {
            return this.distanceMax;
        }

        internal void SetOffset(double value)
        {
            this.distanceMax = value;
        }

        internal void SetRatioForAllCells(int numero)
        {
            // Calls SetValeurJaccardMin with numero on the total cell and every detail cell.
            this.GetCellsWithTotal().ForEach(
                cel => { cel.SetValeurJaccardMin(numero); });
        }

        internal void SetOffsetForAllCells(int numero)
        {
            this.GetCellsWithTotal().ForEach(
                cel => { cel.SetValeurJaccardMax(numero); });
        }
    }
}
