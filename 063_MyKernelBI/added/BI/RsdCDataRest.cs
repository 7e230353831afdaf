using System.Collections.Generic;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Le schéma (RSD) d'une table d'un modèle REST CData : le nom de la table et le texte du schéma.
    /// </summary>
    public sealed class RsdCDataRest : INom, IEnregistrable, ICopyable
    {
        private const string CleNom = "Name";
        private const string CleRsd = "Rsd";

        public RsdCDataRest()
        {
        }

        public RsdCDataRest(string nom, string rsd)
        {
            Nom = nom;
            Rsd = rsd;
        }

        public RsdCDataRest(GroupePersistantDico groupe)
        {
            Charger(groupe, EnumEnregistrerArgs.Enregistrable, false);
        }

        public string Nom { get; set; }

        /// <summary>La table que décrit le schéma (son nom).</summary>
        public string Table => Nom;

        public string Titre => Nom;

        public string Rsd { get; set; }

        /// <summary>
        /// Ajoute (ou remplace) le schéma sous le nom de sa table.
        /// </summary>
        public void CompleterInfosDictionnary(Dictionary<string, string> dictionnaire)
        {
            dictionnaire[Nom] = Rsd;
        }

        public string Cle => nameof(RsdCDataRest);

        public ICopyable CreerInstance() => new RsdCDataRest();

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not RsdCDataRest rsd)
            {
                throw new InterneException(TypeCopieIncompatibleException.Message + elementACopier.GetType() + TypeCopieIncompatibleException.MessageCopieQuNotCopier + GetType());
            }
            Nom = rsd.Nom;
            Rsd = rsd.Rsd;
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Nom = groupe.GetProprieteAndRemove(CleNom, null, string.Empty);
            Rsd = groupe.GetProprieteAndRemove(CleRsd, null, string.Empty);
            return new RetourAvecListErreur();
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Nom, CleNom);
            groupe.AjouterValeur(Rsd, CleRsd);
        }
    }
}
