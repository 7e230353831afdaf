using System;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyException.FW.Classe;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Un attribut d'utilisateur (clé des valeurs d'attribut) : deux attributs de même nom système sont le même attribut.
    /// </summary>
    public sealed partial class Attribut : INom, IEnregistrable, IEquatable<Attribut>
    {
        private const string CleNomSysteme = "SystemName";
        private const string CleNom = "Name";
        private const string CleInfoExtension = "InfoExtension";
        private const string CleType = "Type";

        public Attribut()
        {
        }

        public Attribut(string nom)
        {
            NomSysteme = nom;
            Nom = nom;
        }

        public string NomSysteme { get; set; }

        public string Nom { get; set; }

        public MyKernel.BI.BI.MyEnum.EnumChamp Type { get; set; }

        public InfoExtension InfoExtension { get; private set; } = new InfoExtension();

        public bool Equals(Attribut other) => other != null && string.Equals(NomSysteme, other.NomSysteme, StringComparison.Ordinal);

        public override bool Equals(object obj) => Equals(obj as Attribut);

        public override int GetHashCode() => NomSysteme?.GetHashCode() ?? 0;

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            NomSysteme = groupe.GetProprieteAndRemove(CleNomSysteme, null, string.Empty);
            Nom = groupe.GetProprieteAndRemove(CleNom, null, NomSysteme);
            Type = groupe.GetProprieteAndRemove(CleType, null, MyKernel.BI.BI.MyEnum.EnumChamp.Texte);
            return groupe.ChargerIEnregistrable(isChargerDepuisGray, args, InfoExtension, CleInfoExtension);
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(NomSysteme, CleNomSysteme);
            groupe.AjouterValeur(Nom, CleNom);
            groupe.AjouterValeur(Type, CleType);
            groupe.AjouterIEnregistrable(args, InfoExtension, false, CleInfoExtension);
        }
    }
}
