/*
 * Formula execution for a zone that also carries a label formula, a sort type, a fixed-sort zone
 * and podium settings, all set once in the constructor and read back through internal getters.
 */
using MyBuilder.Engine.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;

namespace MyBuilder.Engine.Moteur.Helper
{
    public sealed class FormuleExecutionValeursZone : FormuleExecution
    {
        readonly FormuleBase _formuleTelbeZaLibelle;
        readonly EnumTri _typeTri;
        readonly ITriFixerZone _triFixerZone;
        readonly bool _isPodium;
        readonly IReadOnlyPodium _podium;
        /// <summary>
        /// The calculation, type, aggregation, identifier and main formula go to the base class;
        /// only the five zone-specific values are stored here.
        /// </summary>
        public FormuleExecutionValeursZone(EnumCalcul calcul, EnumChamp type, EnumAgregation agregation, string identifiant, FormuleBase formuleTelbeZa, FormuleBase formuleTelbeZaLibelle, EnumTri typeTri, ITriFixerZone triFixerZone, bool isPodium, IReadOnlyPodium podium) : base(calcul, type, agregation, identifiant, formuleTelbeZa)
        {
            _formuleTelbeZaLibelle = formuleTelbeZaLibelle;
            _typeTri = typeTri;
            _triFixerZone = triFixerZone;
            _isPodium = isPodium;
            _podium = podium;
        }

        internal FormuleBase GetFormuleLibelle() => _formuleTelbeZaLibelle;

        internal EnumTri GetTriType() => _typeTri;

        internal ITriFixerZone GetTriFixerZone() => _triFixerZone;

        internal bool IsPodiumEnabled() => _isPodium;

        internal IReadOnlyPodium GetPodium() => _podium;
    }
}
