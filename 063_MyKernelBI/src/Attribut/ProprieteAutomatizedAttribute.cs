/*
 * Declares a settings attribute for fields and properties, which can be placed more than once on
 * the same member. The automated copy, load, save and initialise code reads its key, default
 * value, copy kind, orders and conditions. The parameterless constructor sets the base value of
 * every setting. The keyed constructor chains to it and then replaces only the key, the default
 * and the copy kind.
 */
using System;
using MyKernel.BI.Attribut;

namespace MyKernel.BI.Attribut
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class ProprieteAutomatizedAttribute : Attribute
    {
        /// <summary>
        /// Members are copyable, persisted and initialised by default. OrdrePersistance starts at
        /// int.MaxValue, the highest value an explicit order can take. Condition starts as an empty
        /// string, not null, so the unset condition getters return empty strings.
        /// </summary>
        public ProprieteAutomatizedAttribute()
        {
            IsCopyable = true;
            IsPersistant = true;
            IsInitialiser = true;
            IsAvecRetourChariot = false;
            Cle = null;
            CleGray = null;
            NomFonctionConvertionGrayPink = null;
            TypeDeCopie = EnumCasDeCopie.TypeDeBase;
            ValeurParDefaut = null;
            OrdrePersistance = int.MaxValue;
            Condition = string.Empty;
            IsChargerSiPropExiste = false;
        }

        /// <summary>
        /// Clé, valeur par défaut (FuncDeCreationDefaut, texte "$...$", quand elle n'est pas donnée) et type de copie en
        /// arguments; Desc ne sert qu'à la lecture du code.
        /// </summary>
        public ProprieteAutomatizedAttribute(string Cle, object ValeurParDefaut = null, EnumCasDeCopie TypeDeCopie = EnumCasDeCopie.TypeDeBase, string FuncDeCreationDefaut = null, string Desc = null)
            : this()
        {
            this.Cle = Cle;
            // Example: ("Scope", null, TypeDeBase, "$d => new ()$") stores the text as
            // ValeurParDefaut, while ("Login", "") keeps "" and ignores any FuncDeCreationDefaut.
            this.ValeurParDefaut = ValeurParDefaut ?? FuncDeCreationDefaut;
            this.TypeDeCopie = TypeDeCopie;
        }

        public bool IsCopyable { get; set; }
        public bool IsPersistant { get; set; }
        public bool IsInitialiser { get; set; }
        public string Cle { get; set; }
        public string CleGray { get; set; }
        public int OrdrePersistance { get; set; }
        // Left unset, the load and save orders follow OrdrePersistance, the conditions follow Condition and the
        // IsToujours flags follow ValeurParDefaut; they are worked out when read, so named arguments count.
        private int? _ordreCharger;
        private int? _ordreEnregistrer;
        /// <summary>
        /// Example: with OrdrePersistance = 5 and nothing else set, both orders read 5; setting
        /// OrdreCharger = 2 leaves OrdreEnregistrer at 5.
        /// </summary>
        public int OrdreCharger { get { return _ordreCharger ?? OrdrePersistance; } set { _ordreCharger = value; } }
        public int OrdreEnregistrer { get { return _ordreEnregistrer ?? OrdrePersistance; } set { _ordreEnregistrer = value; } }
        public object ValeurParDefaut { get; set; }
        public string NomFonctionConvertionGrayPink { get; set; }
        public EnumCasDeCopie TypeDeCopie { get; set; }
        public string Condition { get; set; }
        public bool IsChargerSiPropExiste { get; set; }
        private string _conditionCharger;
        private bool? _isToujoursCharger;
        private string _conditionEnregistrer;
        private bool? _isToujoursEnregistrer;
        private string _conditionCopy;
        public string ConditionCharger { get { return _conditionCharger ?? Condition; } set { _conditionCharger = value; } }
        /// <summary>
        /// Example: ValeurParDefaut = "" with IsChargerSiPropExiste false reads false. Either a
        /// null default or the flag set to true makes it read true.
        /// </summary>
        public bool IsToujoursCharger { get { return _isToujoursCharger ?? (IsChargerSiPropExiste || ValeurParDefaut == null); } set { _isToujoursCharger = value; } }
        public string ConditionEnregistrer { get { return _conditionEnregistrer ?? Condition; } set { _conditionEnregistrer = value; } }
        /// <summary>
        /// Any non-null default, even "", makes this read false unless it is set explicitly.
        /// </summary>
        public bool IsToujoursEnregistrer { get { return _isToujoursEnregistrer ?? (ValeurParDefaut == null); } set { _isToujoursEnregistrer = value; } }
        public string ConditionCopy { get { return _conditionCopy ?? Condition; } set { _conditionCopy = value; } }
        public bool IsAvecRetourChariot { get; set; }
    }
}
