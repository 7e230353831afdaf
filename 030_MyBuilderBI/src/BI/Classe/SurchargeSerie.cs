/*
 * Holds the user's overrides for one series of an Excel chart, identified by series name and
 * optionally by point name, with color, chart type and secondary-axis choices. Initialiser sets
 * the defaults. Both the constructor and Charger apply it first, so a load starts from a clean
 * state and absent keys fall back to the same values. Charger and Enregistrer use matching keys
 * and defaults. The color travels as text through CouleurString, while Copy takes every setting
 * from another instance of the same type.
 */
using System;
using System.Drawing;
using MyBuilder.BI.Base;
using MyBuilder.Engine.Classe.Domaine;
using MyBuilder.Engine.Classe.Exception;
using MyBuilder.Engine.Unite;
using MyBuilder.Engine.Unite.Exception;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.BI.Interface;
using MyIdentity.BI.BI.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyPersistance.FW.Persistance.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Persistance.Utils;
using MyTableur.FW.FW.Exception;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Surcharge d'une série d'un graphique Excel.
    /// </summary>
    [ClasseAutomatized(Cle = "SerieOverload")]
    public sealed class SurchargeSerie : ISurchargeSerie, ICopyable, IEnregistrable
    {
        /// <summary>
        /// Starts each new instance, including those made by CreerInstance, with the same defaults
        /// that Charger applies.
        /// </summary>
        public SurchargeSerie() => Initialiser();

        string _nom;

        /// <summary>
        /// Nom de la série telle qu'elle figure dans le tableau source.
        /// </summary>
        [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "")]
        public string Nom
        {
            get => _nom;
            set => _nom = value;
        }

        string _nomPoint;

        /// <summary>
        /// Nom de la série telle qu'elle figure au niveau du point dans le tableau source.
        /// </summary>
        [ProprieteAutomatized(Cle = "PointName", ValeurParDefaut = "")]
        public string NomPoint
        {
            get => _nomPoint;
            set => _nomPoint = value;
        }

        bool _isCouleurAutomatique;

        /// <summary>
        /// Couleur automatique ou forcée par l'utilisateur ?
        /// </summary>
        [ProprieteAutomatized(Cle = "AutomaticColor", ValeurParDefaut = true)]
        public bool IsCouleurAutomatique
        {
            get => _isCouleurAutomatique;
            set => _isCouleurAutomatique = value;
        }

        /// <summary>
        /// Null when no color is set. The attribute on Couleur turns off its own save and load, so
        /// the value is persisted only through CouleurString under the same key.
        /// </summary>
        Color? _couleur;

        /// <summary>
        /// Couleur définie par l'utilisateur.
        /// </summary>
        [ProprieteAutomatized(Cle = "Color", ValeurParDefaut = null, ConditionEnregistrer = "false", ConditionCharger = "false")]
        public Color? Couleur
        {
            get => _couleur;
            set => _couleur = value;
        }

        /// <summary>
        /// Text form of Couleur used for persistence; it is excluded from copies, and Copy copies
        /// Couleur directly.
        /// </summary>
        [ProprieteAutomatized(Cle = "Color", ValeurParDefaut = "", ConditionCopy = "false", IsInitialiser = false)]
        string CouleurString
        {
            get
            {
                if (!Couleur.HasValue)
                {
                    return string.Empty;
                }

                // Writes alpha, red, green and blue in that order with the separator constant
                // between them; an opaque color 255, 10, 20, 30 gives those four numbers joined by
                // that separator.
                return Couleur.Value.A.ToString() + Constante.SEPARATEUR_POINT_VIRGULE + Couleur.Value.R + Constante.SEPARATEUR_POINT_VIRGULE + Couleur.Value.G + Constante.SEPARATEUR_POINT_VIRGULE + Couleur.Value.B;
            }

            set
            {
                // A null or empty string clears the color, which is how an absent key reads back
                // as no color.
                if (string.IsNullOrEmpty(value))
                {
                    Couleur = null;
                    return;
                }

                // Dashes are turned into semicolons before parsing, so dash-separated text is read
                // the same as the semicolon form.
                Couleur = ProprieteString.AsColor(value.Replace('-', ';'));
            }
        }

        EnumTypeGraphique _type;

        /// <summary>
        /// Type classique de graphique pour la série.
        /// </summary>
        [ProprieteAutomatized(Cle = "SerieType", ValeurParDefaut = "$" + nameof(EnumTypeGraphique)+ "." + nameof(EnumTypeGraphique.Automatique)+ "$")]
        public EnumTypeGraphique Type
        {
            get => _type;
            set => _type = value;
        }

        bool? _isAxeSecondaire;

        [ProprieteAutomatized(Cle = "IsSecondaryAxe", ValeurParDefaut = null)]
        public bool? IsAxeSecondaire
        {
            get => _isAxeSecondaire;
            set => _isAxeSecondaire = value;
        }

        public string NomSerie => Nom;
        public string Categorie => NomPoint;
        /// <summary>
        /// A non-empty point name marks the override as point-level; null or an empty string gives
        /// false.
        /// </summary>
        public bool IsDetail => !string.IsNullOrEmpty(NomPoint);
        /// <summary>
        /// Any type other than Automatique counts as an explicitly chosen chart type.
        /// </summary>
        public bool IsTypeRedefini => Type != EnumTypeGraphique.Automatique;

        public ICopyable CreerInstance() => new SurchargeSerie();

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resets every setting first so no value from the earlier state survives a group that
            // lacks some keys.
            Initialiser();
            RetourAvecListErreur ret = new RetourAvecListErreur();

            Nom = groupe.GetProprieteAndRemove<string>(nameof(Nom), null, string.Empty, null);
            NomPoint = groupe.GetProprieteAndRemove<string>(nameof(NomPoint), null, string.Empty, null);
            IsCouleurAutomatique = groupe.GetProprieteAndRemove<bool>(nameof(IsCouleurAutomatique), null, true, null);
            // The color is read under the Couleur key but parsed through CouleurString, turning
            // the text back into a Color or null.
            CouleurString = groupe.GetProprieteAndRemove<string>(nameof(Couleur), null, string.Empty, null);
            Type = groupe.GetProprieteAndRemove<EnumTypeGraphique>(nameof(Type), null, EnumTypeGraphique.Automatique, null);
            // Read as nullable with a null fallback, so an absent key leaves the axis choice
            // unset.
            IsAxeSecondaire = groupe.GetProprieteAsNullableAndRemove<bool>(nameof(IsAxeSecondaire), null, null,  null);

            return ret;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Nom, nameof(Nom), string.Empty);
            groupe.AjouterValeur(NomPoint, nameof(NomPoint), string.Empty);
            groupe.AjouterValeur(IsCouleurAutomatique, nameof(IsCouleurAutomatique), true);
            groupe.AjouterValeur(CouleurString, nameof(Couleur), string.Empty);
            groupe.AjouterValeur(Type, nameof(Type), EnumTypeGraphique.Automatique);
            
            // The secondary-axis flag is written only when set; null is represented by the missing
            // key, which Charger reads back as null.
            if (IsAxeSecondaire.HasValue)
            {
                groupe.AjouterValeur(IsAxeSecondaire.Value, nameof(IsAxeSecondaire));
            }
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not SurchargeSerie surchargeSerie)
            {
                throw new InterneException($"Une instance de {elementACopier.GetType()} a été copiée dans une instance de {GetType()}");
            }

            Nom = surchargeSerie.Nom;
            NomPoint = surchargeSerie.NomPoint;
            IsCouleurAutomatique = surchargeSerie.IsCouleurAutomatique;
            // The nullable color is copied as is, not through its text form.
            Couleur = surchargeSerie.Couleur;
            Type = surchargeSerie.Type;
            IsAxeSecondaire = surchargeSerie.IsAxeSecondaire;
        }

        /// <summary>
        /// These defaults match the ValeurParDefaut values on the properties and the fallbacks in
        /// Charger.
        /// </summary>
        void Initialiser()
        {
            Nom = string.Empty;
            NomPoint = string.Empty;
            IsCouleurAutomatique = true;
            Couleur = null;
            Type = EnumTypeGraphique.Automatique;
            IsAxeSecondaire = null;
        }

        public string Cle => nameof(SurchargeSerie);
    }
}
