/*
 * Represents an extra named parameter whose value either comes from an attached formula or from
 * stored text. RecupererValeurParametre tries FormuleTelbeZa first. It falls back to the trimmed
 * original text of Valeur when no formula is set or the formula yields an empty string.
 * Identifiant, Libelle and Valeur are persisted and copied, with Valeur stored as a nested
 * IEnregistrable under its own key.
 */
using System;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "ParametreSupplementaireCData")]
    public sealed partial class ParametreSupplementaireCData : IFormuleBI, ICopyable, IEnregistrable
    {
        /// <summary>
        /// A new instance gets a fresh identifier, a resource prefix plus a new Guid, assigned
        /// after InitialiserValeurs has cleared it. Calcul is get-only and can be set only here, so
        /// every instance reports Interne.
        /// </summary>
        public ParametreSupplementaireCData()
        {
            InitialiserValeurs();
            Identifiant = StringResources.GetString(-2049161102) + Guid.NewGuid();
            Calcul      = EnumCalcul.Interne;
        }

        #region Proprietes

        [ProprieteAutomatized(Cle = "ID", ValeurParDefaut = "")]
        public string Identifiant { private set; get; }
        
        [ProprieteAutomatized(Cle = "Label", ValeurParDefaut = "")]
        public string Libelle { set; get; }

        [ProprieteAutomatized(Cle = "Value", ValeurParDefaut = "", TypeDeCopie = MyKernel.BI.Attribut.EnumCasDeCopie.TypeDObjet)]
        public TexteFormule Valeur { private set; get; }

        public EnumCalcul Calcul { get; }

        public FormuleBase FormuleTelbeZa { set; get; }
        #endregion
        /// <summary>
        /// Wraps this parameter in an ExtraParameterFormula for the calculator. The result goes
        /// through StringHelper.ToSecureString with string.Empty as its second argument.
        /// </summary>
        internal string EvaluateFormule() => StringHelper.ToSecureString(CalculateurHelper.CalculerValeur(new ExtraParameterFormula(this), StringResources.GetString(-2049161120)), string.Empty);

        public string RecupererValeurParametre()
        {
            var retour = string.Empty;
            // Without a formula, the evaluator is skipped entirely.
            if (FormuleTelbeZa != null)
            {
                retour = EvaluateFormule();
            }
            // An empty formula result also falls back to the stored text. For example, a formula
            // evaluating to "" with stored text " 42 " returns "42".
            if (string.IsNullOrEmpty(retour))
            {
                retour = Valeur.TexteOrigine.Trim();
            }
            return retour;
        }

        #region ICopyable
        
        public ICopyable CreerInstance()
        {
            return new ParametreSupplementaireCData();
        }

        #endregion
        #region IEnregistrable

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            InitialiserValeurs();
            var retour = new RetourAvecListErreur();
            // The loaded identifier replaces the Guid-based one. If the group holds no identifier,
            // it becomes empty.
            Identifiant = groupe.GetProprieteAndRemove(StringResources.GetString(-2049175324), null, string.Empty);
            Libelle     = groupe.GetProprieteAndRemove(StringResources.GetString(-2049161214), null, string.Empty);
            // InitialiserValeurs has just created a new TexteFormule, so the nested text loads
            // into a fresh object.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Valeur, StringResources.GetString(-2049173749), null);
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Identifiant, StringResources.GetString(-2049175324), string.Empty);
            groupe.AjouterValeur(Libelle, StringResources.GetString(-2049161214), string.Empty);
            groupe.AjouterIEnregistrable(args, Valeur, false, StringResources.GetString(-2049173749));
        }

        #endregion
        #region ICopiable

        /// <summary>
        /// FormuleTelbeZa is not copied, so a copy evaluates its stored text until a formula is
        /// assigned to it.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var autre = elementACopier as ParametreSupplementaireCData;
            if (autre == null) throw new InterneException(StringResources.GetString(-2049177044) + elementACopier.GetType() + StringResources.GetString(-2049176684) + GetType());
            Identifiant = autre.Identifiant;
            Libelle = autre.Libelle;
            // Copies into this instance's own TexteFormule rather than sharing the source's
            // object.
            Valeur.Copy(autre.Valeur, copyArgs);
        }

        #endregion

        /// <summary>
        /// Sets Identifiant through its private setter. The constructor overwrites it afterwards
        /// with a generated value.
        /// </summary>
        private void InitialiserValeurs()
        {
            Identifiant = string.Empty;
            Libelle     = string.Empty;
            Valeur      = new TexteFormule();
        }

        #region IEnregistrableRoot

        public string Cle => StringResources.GetString(-2049161202);
        
        #endregion
    }
}
