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
