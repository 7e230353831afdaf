/*
 * Stores a folder colour as a pair of integers, the colour index and its shade, both starting at
 * -1. The type loads and saves the pair through the persistence dictionary, with -1 as the default
 * for each key. It copies the pair from another instance of the same type. Equality and hashing
 * both go to one shared comparer.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using VelmeRex.BI.Helper;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

# nullable enable
namespace VelmeRex.BI.Classe
{
    /// <inheritdoc />
    /// <summary>
    /// couleur des dossiers dans CENTER
    /// </summary>
    [ClasseAutomatized(Cle = "CenterColor")]
    [Obsolete]
    public sealed class CouleurCenter : IEnregistrable, ICopyable
    {
        /// <summary>
        /// This value is kept apart from the unset value -1. IsSansCouleur is true only when both
        /// fields hold it, so the pair (-10, -1) does not count as having no colour.
        /// </summary>
        public const int SANS_COULEUR = -10;
        /// <summary>
        /// Equals and GetHashCode both use this single instance, so the two agree as long as the
        /// comparer itself is consistent.
        /// </summary>
        public static readonly ComparerCouleurCenter Comparer = new ComparerCouleurCenter();

        public CouleurCenter()
        {
            Initialiser();
        }

        [ProprieteAutomatized(Cle = "ColorIndex", ValeurParDefaut = -1,
            TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public int IndexCouleur { get; set; }

        [ProprieteAutomatized(Cle = "Shade", ValeurParDefaut = -1,
            TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public int Nuance { get; set; }

        public bool IsSansCouleur => IndexCouleur == SANS_COULEUR && Nuance == SANS_COULEUR;

        public bool Equals(CouleurCenter obj)
        {
            return Comparer.Equals(this, obj);
        }

        /// <summary>
        /// Null or any other type returns false without reaching the comparer.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var couleurCenter = obj as CouleurCenter;
            return couleurCenter != null && Equals(couleurCenter);
        }

        public override int GetHashCode()
        {
            return Comparer.GetHashCode(this);
        }

        public ICopyable CreerInstance()
        {
            return new CouleurCenter();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args,
            bool isChargerDepuisGray)
        {
            // The reset means that values from an earlier load never survive. A missing key gives
            // -1 through the fallback, and loading never adds an error to the returned list.
            Initialiser();
            var retour = new RetourAvecListErreur();

            IndexCouleur = groupe.GetProprieteAndRemove(nameof(IndexCouleur), -1);
            Nuance = groupe.GetProprieteAndRemove(nameof(Nuance), -1);
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IndexCouleur, nameof(IndexCouleur), -1);
            groupe.AjouterValeur(Nuance, nameof(Nuance), -1);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // A source of the wrong type throws. Otherwise only the two integers are copied.
            var x = elementACopier as CouleurCenter;
            if (x == null)
            {
                throw new InterneException("Impossible de convertir " + elementACopier.GetType() + " vers " +
                                           GetType());
            }

            IndexCouleur = x.IndexCouleur;
            Nuance = x.Nuance;
        }

        private void Initialiser()
        {
            IndexCouleur = -1;
            Nuance = -1;
        }

        /// <summary>
        /// Every instance returns the same key, whatever its colour.
        /// </summary>
        public string Cle => "_CC";
    }
}
