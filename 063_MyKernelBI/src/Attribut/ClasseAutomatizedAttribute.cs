/*
 * Marks a class with switches that other code can read through reflection: whether the class is
 * persistable, copyable and initialised on load, which pre and post steps it declares around
 * initialising, Enregistrer, Charger and Copy, an optional base type for copies, and a key. The
 * attribute applies only to classes and is not inherited, so a subclass that needs the switches
 * has to declare it again. Each switch is set as a named argument, as in
 * [ClasseAutomatized(HasPostCharger = true, IsCopyable = false)], and everything left out keeps
 * the constructor's default.
 */
using System;

namespace MyKernel.BI.Attribut
{
    /// <summary>
    /// This attribut allow to define some commun methods/properties in Automatized classes
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ClasseAutomatizedAttribute : Attribute
    {
        /// <summary>
        /// Backing fields are written only by the property setters, either directly or from the
        /// constructor defaults.
        /// </summary>
        private bool isPersistable;
        private bool isCopyable;
        private bool initialiserAuCharger;
        private bool hasPreInitialiser;
        private bool hasPostInitialiser;
        private bool hasPreEnregistrer;
        private bool hasPostEnregistrer;
        private bool hasPreCharger;
        private bool hasPostCharger;
        private bool hasPreCopy;
        private bool hasPostCopy;
        /// <summary>
        /// Stays null unless a type is given as a named argument.
        /// </summary>
        private Type copyAccepteBase;
        /// <summary>
        /// Starts as an empty string and becomes null only if null is assigned explicitly.
        /// </summary>
        private string cle;

        /// <summary>
        /// Create an instance <see cref="T:MyKernel.BI.Attribut.ClasseAutomatizedAttribute" />.
        /// </summary>
        public ClasseAutomatizedAttribute()
        {
            // A bare [ClasseAutomatized] makes the class persistable, copyable and initialised on
            // load. Named arguments in the usage are applied after this constructor runs, so they
            // override these values.
            IsPersistable = true;
            IsCopyable = true;
            InitialiserAuCharger = true;
            // Every pre and post switch starts off, so a class opts into each step separately. For
            // example, HasPostCharger = true turns on only that one step.
            HasPreInitialiser = false;
            HasPostInitialiser = false;
            HasPreEnregistrer = false;
            HasPostEnregistrer = false;
            HasPreCharger = false;
            HasPostCharger = false;
            HasPreCopy = false;
            HasPostCopy = false;
            // No base type is set by default.
            CopyAccepteBase = null;
            Cle = string.Empty;
        }

        /// <summary>Obtient/Défini IsPersistable</summary>
        public bool IsPersistable
        {
            get
            {
                return isPersistable;
            }
            set
            {
                isPersistable = value;
            }
        }

        /// <summary>Obtient/Défini IsCopyable</summary>
        public bool IsCopyable
        {
            get
            {
                return isCopyable;
            }
            set
            {
                isCopyable = value;
            }
        }

        /// <summary>Obtient/Défini InitialiserAuCharger</summary>
        public bool InitialiserAuCharger
        {
            get
            {
                return initialiserAuCharger;
            }
            set
            {
                initialiserAuCharger = value;
            }
        }

        /// <summary>Obtient/Défini HasPreInitialiser</summary>
        public bool HasPreInitialiser
        {
            get
            {
                return hasPreInitialiser;
            }
            set
            {
                hasPreInitialiser = value;
            }
        }

        /// <summary>Obtient/Défini HasPostInitialiser</summary>
        public bool HasPostInitialiser
        {
            get
            {
                return hasPostInitialiser;
            }
            set
            {
                hasPostInitialiser = value;
            }
        }

        /// <summary>Obtient/Défini HasPreEnregistrer</summary>
        public bool HasPreEnregistrer
        {
            get
            {
                return hasPreEnregistrer;
            }
            set
            {
                hasPreEnregistrer = value;
            }
        }

        /// <summary>Obtient/Défini HasPostEnregistrer</summary>
        public bool HasPostEnregistrer
        {
            get
            {
                return hasPostEnregistrer;
            }
            set
            {
                hasPostEnregistrer = value;
            }
        }

        /// <summary>Obtient/Défini HasPreCharger</summary>
        public bool HasPreCharger
        {
            get
            {
                return hasPreCharger;
            }
            set
            {
                hasPreCharger = value;
            }
        }

        /// <summary>Obtient/Défini HasPostCharger</summary>
        public bool HasPostCharger
        {
            get
            {
                return hasPostCharger;
            }
            set
            {
                hasPostCharger = value;
            }
        }

        /// <summary>Obtient/Défini HasPreCopy</summary>
        public bool HasPreCopy
        {
            get
            {
                return hasPreCopy;
            }
            set
            {
                hasPreCopy = value;
            }
        }

        /// <summary>Obtient/Défini HasPostCopy</summary>
        public bool HasPostCopy
        {
            get
            {
                return hasPostCopy;
            }
            set
            {
                hasPostCopy = value;
            }
        }

        /// <summary>Obtient/Défini CopyAccepteBase</summary>
        public Type CopyAccepteBase
        {
            get
            {
                return copyAccepteBase;
            }
            // Takes a type given as typeof(...) in the attribute usage. Any Type is accepted,
            // because nothing here checks it.
            set
            {
                copyAccepteBase = value;
            }
        }

        /// <summary>Obtient/Défini Cle</summary>
        public string Cle
        {
            get
            {
                return cle;
            }
            // Accepts any string, including null, with no trimming or validation.
            set
            {
                cle = value;
            }
        }
    }
}
