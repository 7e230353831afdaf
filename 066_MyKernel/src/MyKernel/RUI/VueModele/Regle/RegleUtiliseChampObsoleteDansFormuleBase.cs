using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.VueModele.Regle
{
    /// <summary>
    /// Base for rules that flag a formula reading one or more fields marked obsolete; subclasses
    /// may override GetChampsObsoletes to change which fields count.
    /// </summary>
    public abstract class RegleUtiliseChampObsoleteDansFormuleBase : RegleBase
    {
        private readonly TexteFormule formuleText;
        private readonly IChampOwner champOwner;

        protected RegleUtiliseChampObsoleteDansFormuleBase(TexteFormule formule, IChampOwner owner)
        {
            RegleIcone = EnumRegleIcone.WarningTrianglePleinOrange; // Si besoin ".Error, .Information, .Warning, .WarningTrianglePleinOrange"
            formuleText = formule;
            champOwner = owner;
        }

        /// <returns>Les champs obsolètes</returns>
        protected virtual IEnumerable<Champ?> GetChampsObsoletes()
        {
            // No execution formula means nothing to inspect, so the sequence is empty and the rule
            // stays respected.
            if (formuleText.TextFormuleObject?.FormuleExecution is null)
                yield break;

            // Only links whose field is obsolete are kept; a link with no field is dropped because
            // IsObsolete is not true for it.
            var FormuleChampsObsoletes = formuleText.TextFormuleObject?.FormuleExecution?.FormuleLiees.FormulesChamp.Where(i => i.Champ?.Obsolescence.IsObsolete is true).Select(i => i.Champ as Champ);

            if (FormuleChampsObsoletes is null)
                yield break;

            foreach (Champ? champObsolete in FormuleChampsObsoletes)
            {
                yield return champObsolete;
            }
        }



        protected override void InternalVerifier()
        {
            // Reset before each check so a rule that failed earlier is respected again once the
            // obsolete fields are gone.
            IsRespected = true;
            Description = string.Empty;

            List<Champ?> champObsoletes = GetChampsObsoletes().ToList();
            if (champObsoletes.Any())
            {
                IsRespected = false;
                Description = Traduction.rs_FormuleDeCeChampUtiliseUnOuPlusieursChampsObsoletes;
                // Detail is not reset when the rule passes, so it keeps the last list of names
                // until the next failure.
                Detail = string.Join(Environment.NewLine, champObsoletes.Select(s => s!.Nom));
            }
        }
    }
}
