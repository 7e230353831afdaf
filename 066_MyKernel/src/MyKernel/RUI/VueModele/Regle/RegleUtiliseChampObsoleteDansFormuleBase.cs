/*
 * Flags a formula that reads obsolete fields. InternalVerifier first marks the rule respected with
 * an empty description, then collects the fields from GetChampsObsoletes, which subclasses may
 * override. If any are found, it marks the rule broken, sets a translated message and puts the
 * field names in Detail. The constructor only stores its arguments and picks the orange warning
 * icon.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.VueModele.Regle
{
    public abstract partial class RegleUtiliseChampObsoleteDansFormuleBase : RegleBase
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
            // The fields that the formula reads and that are obsolete; a formula that does not
            // parse gives none, so the rule stays respected.
            var FormuleChampsObsoletes = EnumererChampDansFormuleAssocie();

            foreach (Champ? champObsolete in FormuleChampsObsoletes)
            {
                yield return champObsolete;
            }
        }



        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;

            // The lazy iterator is turned into a list once, so Any and the Join below do not
            // enumerate the formula twice.
            List<Champ?> champObsoletes = GetChampsObsoletes().ToList();
            if (champObsoletes.Any())
            {
                IsRespected = false;
                Description = Traduction.rs_FormuleDeCeChampUtiliseUnOuPlusieursChampsObsoletes;
                // One name per line: fields named A and B give "A", a newline, then "B". The
                // null-forgiving operator assumes the list holds no null entry.
                Detail = string.Join(Environment.NewLine, champObsoletes.Select(s => s!.Nom));
            }
        }
    }
}
