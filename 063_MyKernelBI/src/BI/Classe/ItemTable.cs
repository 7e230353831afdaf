using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Permet de gérer la saisie des informations de liaison entre la table en base et le schéma auquel elle est liée.
    /// </summary>
    [ClasseAutomatized(Cle = "ItemTable")]
    public sealed class ItemTable : ICopyable, IEnregistrable
    {
        /// <summary>
        /// Table name without its schema.
        /// </summary>
        private string _Nom;

        /// <summary>
        /// The schema is saved only when it is non-empty.
        /// </summary>
        [ProprieteAutomatized(Cle = "Schema", ConditionEnregistrer = "!String.IsNullOrEmpty(_Schema)", ValeurParDefaut = "")]
        private string _Schema;

        private bool _IsTableSystem;

        /// <summary>
        /// Constructeur par défaut.
        /// </summary>
        internal ItemTable()
        {
            // The internal constructor is used by CreerInstance before Charger or Copy fills in
            // the fields.
            Initialiser();
        }
        public ItemTable(string nom, string schema, bool isTableSystem) : this()
        {
            Nom = nom;
            _Schema = schema;
            IsTableSystem = isTableSystem;
        }
        /// <summary>
        /// Permet de connaître le nom de la table en base enregistré.
        /// </summary>
        [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "")]
        public string Nom
        {
            get => _Nom;
            private set => _Nom = value;
        }

        /// <summary>
        /// This uses the same "Name" key as Nom.
        /// </summary>
        [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = false)]
        public bool IsTableSystem { get => _IsTableSystem; private set => _IsTableSystem = value; }

        /// <summary>
        /// Permet d'acquérir le nom de la table complet (schéma suivi de <seealso cref="Nom"/>).
        /// </summary>
        public string GetNomComplet() { return (string.IsNullOrEmpty(_Schema) ? string.Empty : _Schema + ConstantePersistance.AntiTable) + Nom; }

        /// <summary>
        /// Blank instance that Copy or Charger fills in.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new ItemTable();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Everything is reset first, so fields missing from the group come back as empty or
            // false rather than keeping old values.
            Initialiser();
            RetourAvecListErreur retourAvecList = new RetourAvecListErreur();

            // The name and the system-table flag are read from the same key. Each read takes and
            // removes the first entry left under it, so the name and the flag come back in the
            // order Enregistrer wrote them.
            Nom = groupe.GetProprieteAndRemove(ConstantePersistance.CleNomNMbreSizeTable, null, string.Empty);
            // An absent schema reads back as empty, the same as a schema that was never saved.
            _Schema = groupe.GetProprieteAndRemove(ConstantePersistance.CleSchemaSizeItem, null, string.Empty);
            IsTableSystem = groupe.GetProprieteAndRemove<bool>(ConstantePersistance.CleNomNMbreSizeTable, null, false);
            return retourAvecList;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The name and the flag are written under the same key, in this order.
            groupe.AjouterValeur(Nom, ConstantePersistance.CleNomNMbreSizeTable, string.Empty);
            if (!string.IsNullOrEmpty(_Schema))
            {
                groupe.AjouterValeur(_Schema, ConstantePersistance.CleSchemaSizeItem, string.Empty);
            }

            groupe.AjouterValeur(IsTableSystem, ConstantePersistance.CleNomNMbreSizeTable, false);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (!(elementACopier is ItemTable itemACoper))
            {
                throw new InterneException(string.Format(Traduction.ms_ErreurCopieProjetDifferent, elementACopier.GetType(), GetType()));
            }

            Nom = itemACoper.Nom;
            _Schema = itemACoper._Schema;
            IsTableSystem = itemACoper.IsTableSystem;
        }

        private void Initialiser()
        {
            Nom = string.Empty;
            _Schema = string.Empty;
            IsTableSystem = false;
        }

        public string Cle => ConstantePersistance.CleNumeroSixSimple;
    }
}
