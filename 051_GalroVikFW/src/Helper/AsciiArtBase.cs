/*
 * Prints a message as large ASCII-art letters. A subclass supplies the glyph width, the height and
 * one string per output row, in which each letter's glyph takes a fixed-width slice.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Classe mère pour les polices AsciiArt
    /// </summary>
    public abstract class AsciiArtBase
    {
        private readonly int _largeur;
        private readonly int _hauteur;
        private readonly List<string> _caracteres;

        /// <summary>
        /// Constructeur
        /// </summary>
        protected AsciiArtBase(int largeur, int hauteur, List<string> caracteres)
        {
            _largeur = largeur;
            _hauteur = hauteur;
            _caracteres = caracteres;
        }

        /// <summary>
        /// Affiche le message en paramètre
        /// </summary>
        public void AfficherMessage(string message)
        {
            // Upper-casing lets lowercase input use the same glyphs.
            message = new string(message.ToUpper().Select(c => c).ToArray());
            for (int i = 0; i < _hauteur; i++)
            {
                foreach (char chiffre in message)
                {
                    // The slice offset is the letter index times the width; with width 4, 'C'
                    // starts at 8. A character outside the row's range makes Substring throw.
                    Console.Write(_caracteres[i].Substring(_largeur * (chiffre - 'A'), _largeur));
                }
                Console.WriteLine(string.Empty);
            }
        }
    }
}
