/*
 * Keeps a grid of CelluleTableur together with a break value, and writes it to or rebuilds it from
 * a binary stream. ToBinaire writes the two thresholds, the break values as a list, the two
 * offsets, the row count, and then each row's width followed by its cells. The reader constructor
 * consumes the same fields in the same order, so any change to one side must be mirrored in the
 * other.
 */
using GalroVik.FW.BinarySerialisable;
using GalroVik.FW.BinarySerialisable.Interface;
using MyTableur.FW.FW.Classe;
using System.Linq;
using MyTableur.FW.FW.Interface;

namespace MyKernel.BI.Moteur.Classe
{
    public sealed class TableauTableurAvecRupture : TableauTableur, IBinarySerialisable, ITableauRupture
    {
        readonly ValeurRupture valeurRupture;
        public TableauTableurAvecRupture(int largeur, int hauteur, ValeurRupture valeurRupture) : base(largeur, hauteur)
        {
            this.valeurRupture = valeurRupture;
        }

        /// <summary>
        /// Fills the grid directly from the stream, without the width and height constructor, so
        /// the row count and each row's length come from the data.
        /// </summary>
        public TableauTableurAvecRupture(MyBinaryReader reader)
        {
            this.SeuilHaut = reader.ReadDouble();
            this.SeuilBas = reader.ReadDouble();
            this.valeurRupture = ValeurRupture.Create((reader.ReadList()).ToArray());   // Pas besoin de séparer création et ajout des valeurs.

            this.DecallageLargeur = reader.ReadInt32();
            this.DecallageHauteur = reader.ReadInt32();

            int hauteur = reader.ReadInt32();
            _TableauDeCellules = new ILigneTableau<CelluleTableur>[hauteur];
            for (int h = 0; h < hauteur; h++)
            {
                int largeur = reader.ReadInt32();
                _TableauDeCellules[h] = new TableRow<CelluleTableur>(largeur);
                for (int l = 0; l < largeur; l++)
                {
                    _TableauDeCellules[h][l] = new CelluleTableur(reader);
                }
            }
        }

        public void ToBinaire(MyBinaryWriter writer)
        {
            writer.Write(this.SeuilHaut);
            writer.Write(this.SeuilBas);

            writer.WriteList(ValeurRupture.GetValeurs().ToList());

            writer.Write(this.DecallageLargeur);
            writer.Write(this.DecallageHauteur);

            // Each row's own length is written, so rows of different widths round-trip unchanged.
            writer.Write(_TableauDeCellules.Length);
            foreach (var ligne in _TableauDeCellules)
            {
                writer.Write(ligne.Cellules.Length);
                foreach (var cellule in ligne.Cellules)
                {
                    cellule.ToBinaire(writer);
                }
            }
        }

        public ValeurRupture ValeurRupture => valeurRupture;
    }
}
