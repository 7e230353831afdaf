using System;
using MyKernel.BI.Attribut;

namespace MyKernel.BI.Attribut
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class ProprieteAutomatizedAttribute : Attribute
    {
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
            OrdreCharger = OrdrePersistance;
            OrdreEnregistrer = OrdrePersistance;
            Condition = string.Empty;
            ConditionCharger = Condition;
            IsChargerSiPropExiste = false;
            IsToujoursCharger = IsChargerSiPropExiste || ValeurParDefaut == null;
            ConditionEnregistrer = Condition;
            IsToujoursEnregistrer = ValeurParDefaut == null;
            ConditionCopy = Condition;
        }

        /// <summary>
        /// Clé, valeur par défaut (FuncDeCreationDefaut, texte "$...$", quand elle n'est pas donnée) et type de copie en
        /// arguments; Desc ne sert qu'à la lecture du code.
        /// </summary>
        public ProprieteAutomatizedAttribute(string Cle, object ValeurParDefaut = null, EnumCasDeCopie TypeDeCopie = EnumCasDeCopie.TypeDeBase, string FuncDeCreationDefaut = null, string Desc = null)
            : this()
        {
            this.Cle = Cle;
            this.ValeurParDefaut = ValeurParDefaut ?? FuncDeCreationDefaut;
            this.TypeDeCopie = TypeDeCopie;
            IsToujoursCharger = IsChargerSiPropExiste || this.ValeurParDefaut == null;
            IsToujoursEnregistrer = this.ValeurParDefaut == null;
        }

        public bool IsCopyable { get; set; }
        public bool IsPersistant { get; set; }
        public bool IsInitialiser { get; set; }
        public string Cle { get; set; }
        public string CleGray { get; set; }
        public int OrdrePersistance { get; set; }
        public int OrdreCharger { get; set; }
        public int OrdreEnregistrer { get; set; }
        public object ValeurParDefaut { get; set; }
        public string NomFonctionConvertionGrayPink { get; set; }
        public EnumCasDeCopie TypeDeCopie { get; set; }
        public string Condition { get; set; }
        public bool IsChargerSiPropExiste { get; set; }
        public string ConditionCharger { get; set; }
        public bool IsToujoursCharger { get; set; }
        public string ConditionEnregistrer { get; set; }
        public bool IsToujoursEnregistrer { get; set; }
        public string ConditionCopy { get; set; }
        public bool IsAvecRetourChariot { get; set; }
    }
}
