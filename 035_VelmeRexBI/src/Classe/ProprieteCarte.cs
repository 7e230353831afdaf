/*
 * Holds the map view settings (an optional zoom, a centring string and a legend position) and
 * reads, writes and copies them through a persistent dictionary group. Charger resets every value
 * with Initialiser before reading, so a key absent from the group yields the default rather than
 * an earlier value. It then reads the current keys and finally the legacy legend key, which can
 * override the position just read. Enregistrer writes only the current keys, never the legacy one.
 */
using VelmeRex.BI.Interface;
using VelmeRex.BI.MyEnum.Theme;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using System;
using System.Collections.Generic;

namespace VelmeRex.BI.Classe
{
    [ClasseAutomatized(Cle = "CenterMapProp", HasPostCharger = true)]
    public sealed class ProprieteCarte : IPositionLegende, ICopyable, IEnregistrable
    {
        #region Constructeur
        public ProprieteCarte()
        {
            Initialiser();
        }
        #endregion
        #region interface IPositionLegende
        [ProprieteAutomatized(Cle = nameof(Zoom), ValeurParDefaut = null)]
        public int? Zoom { get; set; }
        [ProprieteAutomatized(Cle = "Centering", ValeurParDefaut = null)]
        public string Centrage { get; set; }

        [ProprieteAutomatized(Cle = "LegendLocation", ValeurParDefaut = EnumPositionLegendeGraphique.Inconnue)]
        public EnumPositionLegendeGraphique PositionLegende { get; set; }
        #endregion
        #region Méthodes privées
        /// <summary>
        /// Handles the older "Legende" key: it is removed from the group whenever present, but only
        /// the exact text "Aucune" is carried over, setting PositionLegende to Aucune. Any other
        /// old value is dropped and the position read from LegendLocation stays. Returns a new
        /// RetourAvecListErreur on every path.
        /// </summary>
        private RetourAvecListErreur ChargerAncienPositionLegende(GroupePersistantDico x, EnumEnregistrerArgs y, bool isChargerDepuisGray)
        {
            string keyAncienLegende = "Legende";
            if (!x.Contains(keyAncienLegende))
            {
                return new RetourAvecListErreur();
            }
            string stringAncienValeur = x.GetProprieteAndRemove(keyAncienLegende, string.Empty);
            if (!string.IsNullOrEmpty(stringAncienValeur) && stringAncienValeur == nameof(EnumPositionLegendeGraphique.Aucune))
            {
                PositionLegende = EnumPositionLegendeGraphique.Aucune;
            }
            return new RetourAvecListErreur();
        }
        #endregion
        #region Interfaces  
        public ICopyable CreerInstance()
        {
            return new ProprieteCarte();
        }
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // The reset comes first so that an instance reused for loading does not keep previous
            // values when keys are missing.
            Initialiser();
            RetourAvecListErreur retourFinal = new RetourAvecListErreur();
            Zoom = groupe.GetProprieteAsNullableAndRemove<int>(nameof(Zoom), null);
            Centrage = groupe.GetProprieteAndRemove("Centering", null, null);
            PositionLegende = groupe.GetProprieteAndRemove("LegendLocation", null, EnumPositionLegendeGraphique.Inconnue);
            // Runs after LegendLocation is read so that a legacy "Aucune" wins over it; its result
            // is merged only when it reports failure.
            RetourAvecListErreur retour = ChargerAncienPositionLegende(groupe, args, isChargerDepuisGray);
            if (!retour.IsOperationReussie)
            {
                retourFinal.AddRange(retour);
            }
            return retourFinal;
        }
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Zoom is written only when it has a value, so a null zoom leaves no Zoom key and
            // loads back as null.
            if (Zoom != null)
            {
                groupe.AjouterValeur(Zoom.Value, nameof(Zoom));
            }
            groupe.AjouterValeur(Centrage, "Centering", null);        
            groupe.AjouterValeur(PositionLegende, "LegendLocation", EnumPositionLegendeGraphique.Inconnue);
        }
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // A source of any other type throws InterneException naming both types instead of
            // copying partially.
            ProprieteCarte source = elementACopier as ProprieteCarte;
            if (source == null)
            {
                throw new MyCore.FW.Classe.InterneException("La copie est impossible entre le type "+ elementACopier.GetType()+" et "+GetType());
            }
            Zoom = source.Zoom;
            Centrage = source.Centrage;
            PositionLegende = source.PositionLegende;
        }
        #endregion
        public string Cle { get; } = "peldevioMapProp";


        private void Initialiser()
        {           
            Zoom = null;
            Centrage = null;
            PositionLegende = EnumPositionLegendeGraphique.Inconnue;
        }
    }
}
