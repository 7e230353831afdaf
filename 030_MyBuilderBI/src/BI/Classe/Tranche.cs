/*
 * Stores one slice as an integer value with an optional color, and reads and writes both through
 * persistence groups with pink as the color default. The private constructor, used by
 * CreerInstance before a load, starts from Initialiser, and Copy takes both fields from another
 * Tranche.
 */
using System.Drawing;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyBuilder.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "Slice")]
    public sealed class Tranche : ICopyable, IEnregistrable
    {
        int _valeur;
        Color? _couleur;

        private Tranche() => Initialiser();

        /// <summary>
        /// The couleur argument replaces the pink default, so Tranche(5) ends with value 5 and a
        /// null color.
        /// </summary>
        public Tranche(int valeur, Color? couleur = null) : this()
        {
            Valeur = valeur;
            Couleur = couleur;
        }

        [ProprieteAutomatized(Cle = "Value", ValeurParDefaut = 0)]
        public int Valeur
        {
            get => _valeur;
            set => _valeur = value;
        }

        [ProprieteAutomatized(Cle = "SliceColor", ValeurParDefaut = "$" + nameof(Color) + "." + nameof(Color.Pink) + "$")]
        public Color? Couleur
        {
            get => _couleur;
            set => _couleur = value;
        }

        public ICopyable CreerInstance() => new Tranche();

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            RetourAvecListErreur ret = new RetourAvecListErreur();
            Valeur = groupe.GetProprieteAndRemove<int>(nameof(Valeur), null, 0);
            // The fallbacks passed here match the values set by Initialiser.
            Couleur = groupe.GetProprieteAsNullableAndRemove<Color>(nameof(Couleur), null, Color.Pink);
            return ret;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Valeur, nameof(Valeur), 0);
            // The color is written only when set; a null color leaves its key out of the group.
            if (Couleur.HasValue)
            {
                groupe.AjouterValeur(Couleur.Value, nameof(Couleur), Color.Pink);
            }
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not Tranche t)
            {
                throw new MyCore.FW.Classe.InterneException($"Une instance de {elementACopier.GetType()} a été copiée dans une instance de {GetType()}");
            }

            Valeur = t.Valeur;
            Couleur = t.Couleur;
        }

        /// <summary>
        /// These defaults match the ValeurParDefaut values on both properties.
        /// </summary>
        void Initialiser()
        {
            Valeur = 0;
            Couleur = Color.Pink;
        }

        public string Cle => nameof(Tranche);
    }
}
