/*
 * A palette colour made of an IdentifiantCouleur plus an integer opacity that defaults to 100. The
 * private constructor and Charger both go through _init, so every instance starts with a fresh
 * identifier and opacity 100 before anything is assigned or loaded. Copy and Charger fill an
 * existing instance in place, and Enregistrer writes the same two values back to a
 * GroupePersistantDico. Equality, hashing and the operators all compare identifier and opacity
 * together.
 */
namespace VelmeRex.BI.Classe.Theme
{
    using VelmeRex.BI.MyEnum.Theme;
    using MyException.FW.Classe;
    using MyKernel.BI.Attribut;
    using MyKernel.BI.BI.Interface;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Couleur d'un nuancier
    /// A une <see cref="IdentifiantCouleur"/> et une opacité
    /// </summary>
    [DebuggerDisplay("{Identifiant} - Opacité: {Opacite}")]
    [ClasseAutomatized(Cle = "SelectedColorChart")]
    public sealed class CouleurNuancier : IEquatable<CouleurNuancier>, ICopyable, IEnregistrable
    {
        private IdentifiantCouleur _Identifiant;
        private int _Opacite;

        /// <summary>
        /// Used by CreerInstance so ICopyable callers can create a blank instance and then fill it
        /// through Copy.
        /// </summary>
        private CouleurNuancier()
        {
            _init();
        }

        /// <summary>
        /// Opacity is stored as given with no range check; the default 100 makes IsNuanced false,
        /// while any other value, say 60, makes it true.
        /// </summary>
        public CouleurNuancier(IdentifiantCouleur identifiantCouleur, int opacite = 100)
          : this()
        {
            Identifiant = identifiantCouleur;
            Opacite = opacite;
        }

        public CouleurNuancier(EnumTypeCouleur typeCouleur, int numero, int opacite = 100)
          : this(new IdentifiantCouleur(typeCouleur, numero), opacite)
        {
        }

        #region Implémentation ICopyable

        public ICopyable CreerInstance()
        {
            return new CouleurNuancier();
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Only another CouleurNuancier can be copied; any other type raises InterneException
            // naming both types.
            if (!(elementACopier is CouleurNuancier typedElement))
                throw new MyCore.FW.Classe.InterneException("Copie d'un objet de type " + elementACopier.GetType() + " impossible pour un objet de type " + GetType());

            // The source identifier is copied into this instance's own IdentifiantCouleur, so the
            // Identifiant reference here is not replaced by the source's.
            Identifiant.Copy(typedElement.Identifiant, copyArgs);
            Opacite = typedElement.Opacite;
        }

        #endregion

        #region Implémentation IEnregistrable

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resetting first gives the load a fresh identifier to fill and restores opacity to
            // 100 before reading.
            _init();
            var retour = new RetourAvecListErreur();

            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, Identifiant, nameof(Identifiant));
            // Opacity falls back to 100 when the group has no value under this name.
            Opacite = groupe.GetProprieteAndRemove(nameof(Opacite), defaultValue: 100);

            // Nothing here adds errors, so the returned list stays as constructed.
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterIEnregistrable(args, Identifiant, false, nameof(Identifiant));
            groupe.AjouterValeur(Opacite, nameof(Opacite), 100);
        }

        public string Cle => nameof(CouleurNuancier);

        #endregion

        #region Implémentation Equals / GetHashCode

        /// <inheritdoc cref="IEquatable{T}.Equals(T)" />
        public bool Equals(CouleurNuancier other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Same identifier with opacities 100 and 50 gives false; both parts must match.
            return Identifiant.Equals(other.Identifiant) && Opacite == other.Opacite;
        }

        /// <inheritdoc cref="object.Equals(object?)" />
        [DebuggerStepThrough]
        public override bool Equals(object obj)
        {
            // A reference match answers true at once; otherwise obj must be a CouleurNuancier with
            // equal identifier and opacity.
            return ReferenceEquals(this, obj) || obj is CouleurNuancier other && this.Equals(other);
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        public override int GetHashCode()
        {
            // Hashes the same two members Equals compares, so equal colours share a hash code.
            return HashCode.Combine(Identifiant, Opacite);
        }

        /// <inheritdoc cref="Equals" />
        public static bool operator ==(CouleurNuancier left, CouleurNuancier right)
        {
            // Static object.Equals returns true for two nulls and false when only one is null,
            // before reaching the override.
            return Equals(left, right);
        }

        /// <inheritdoc cref="Equals" />
        public static bool operator !=(CouleurNuancier left, CouleurNuancier right)
        {
            return !Equals(left, right);
        }

        #endregion

        private void _init()
        {
            Identifiant = new IdentifiantCouleur();
            Opacite = 100;
        }

        /// <inheritdoc cref="IdentifiantCouleur.TypeCouleur"/>
        public EnumTypeCouleur TypeCouleur => Identifiant.TypeCouleur;

        /// <inheritdoc cref="IdentifiantCouleur.GetLibelle"/>
        public string GetLibelle()
        {
            return Identifiant.GetLibelle();
        }

        /// <summary>
        /// Indique si la couleur est nuancée
        /// </summary>
        public bool IsNuanced => Opacite != 100;

        /// <inheritdoc cref="IdentifiantCouleur"/>
        [ProprieteAutomatized(Cle = "ColorId", ValeurParDefaut = "$new IdentifiantCouleur()$", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public IdentifiantCouleur Identifiant
        {
            get => _Identifiant;
            set => _Identifiant = value;
        }

        /// <summary>
        /// Plain int with no validation; 100 is both the attribute default and the value used on
        /// load and save.
        /// </summary>
        [ProprieteAutomatized(Cle = "Opacity", ValeurParDefaut = 100, TypeDeCopie = EnumCasDeCopie.TypeDeBase)]
        public int Opacite
        {
            get => _Opacite;
            set => _Opacite = value;
        }
    }
}
