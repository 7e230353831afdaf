/*
 * Maps update frequencies to translated display labels and lists the frequencies offered for
 * selection. GetLibelle resolves each known value to a resource string and rejects any other.
 * FrequencesSansAucuneEtToujours lazily yields a fixed ordered subset of the enumeration.
 */
using MyCore.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Helper
{
    public static partial class FrequenceMAJHelper
    {
        //Méthodes d'extensions
        public static string GetLibelle(this EnumFrequenceMAJ frequence)
        {
            switch (frequence)
            {
                // The manual frequency is labelled as run when launched on order rather than by a
                // period name.
                case EnumFrequenceMAJ.Manuelle: return Traduction.rs_AuLancementSurOrdre;
                case EnumFrequenceMAJ.Unique: return Traduction.rs_Unique;
                case EnumFrequenceMAJ.Quotidienne: return Traduction.rs_Quotidienne;
                case EnumFrequenceMAJ.Hebdomadaire: return Traduction.rs_Hebdomadaire;
                case EnumFrequenceMAJ.Mensuelle: return Traduction.rs_Mensuelle;
                case EnumFrequenceMAJ.Bimestrielle: return Traduction.rs_Bimestrielle;
                case EnumFrequenceMAJ.Trimestrielle: return Traduction.rs_Trimestrielle;
                case EnumFrequenceMAJ.Quadrimestrielle: return Traduction.rs_Quadrimestrielle;
                case EnumFrequenceMAJ.Semestrielle: return Traduction.rs_Semestrielle;
                case EnumFrequenceMAJ.Annuelle: return Traduction.rs_Annuelle;
            }
            // Reached only by values not matched above, such as an integer cast to the enum, which
            // raise InterneException instead of an empty label.
            throw new InterneException("usupported value");
        }

        /// <summary>
        /// Yields every frequency handled by GetLibelle except Manuelle, from Unique to Annuelle in
        /// increasing period order; each enumeration restarts the sequence.
        /// </summary>
        public static IEnumerable<EnumFrequenceMAJ> FrequencesSansAucuneEtToujours()
        {
            yield return EnumFrequenceMAJ.Unique;
            yield return EnumFrequenceMAJ.Quotidienne;
            yield return EnumFrequenceMAJ.Hebdomadaire;
            yield return EnumFrequenceMAJ.Mensuelle;
            yield return EnumFrequenceMAJ.Bimestrielle;
            yield return EnumFrequenceMAJ.Trimestrielle;
            yield return EnumFrequenceMAJ.Quadrimestrielle;
            yield return EnumFrequenceMAJ.Semestrielle;
            yield return EnumFrequenceMAJ.Annuelle;
        }
    }
}
