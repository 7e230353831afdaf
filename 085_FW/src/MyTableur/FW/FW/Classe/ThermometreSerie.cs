/*
 * Immutable value, complement, color, lower and upper bounds and report-cell address for one gauge
 * series; the constructor copies them in and the properties read them back.
 */
using System.Drawing;

namespace MyTableur.FW.FW.Classe
{
    public readonly struct ThermometreSerie
    {
        private readonly double valeur;
        private readonly double complement;
        private readonly Color couleur;
        private readonly double borneMin;
        private readonly double borneMax;
        private readonly string rangeReportCellule;

        /// <summary>
        /// No check ties Valeur to the bounds or BorneMin to BorneMax, and a null address is kept
        /// as null.
        /// </summary>
        public ThermometreSerie(double valeur, double complement, Color couleur, double borneMin, double borneMax, string rangeReportCellule)
        {
            this.valeur = valeur;
            this.complement = complement;
            this.couleur = couleur;
            this.borneMin = borneMin;
            this.borneMax = borneMax;
            this.rangeReportCellule = rangeReportCellule;
        }

        public double Valeur => valeur;

        public double Complement => complement;

        public Color Couleur => couleur;

        public double BorneMin => borneMin;

        public double BorneMax => borneMax;

        /// <summary>
        /// Adresse RC
        /// </summary>
        public string RangeReportCellule => rangeReportCellule;
    }
}
