/*
 * Validation rule that fails when a model contains obsolete fields, shown with a filled red
 * warning triangle. The constructor stores the model and calls Verifier at once. InternalVerifier
 * resets every field first, so a later check with no obsolete fields leaves a passing rule with
 * empty texts.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeRix.RUI.VueModele
{
    public sealed class RegleModeleContientChampObsolete : RegleBase
    {
        private readonly Modele _modele;

        public RegleModeleContientChampObsolete(Modele modele)
        {
            _modele = modele;
            RegleIcone = EnumRegleIcone.WarningTrianglePleinRouge;
            Verifier();
        }

        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;
            Detail = string.Empty;
            // Materialised once so the sequence is not enumerated twice, for Any and for the
            // joined names; the detail lists one field name per line.
            List<Champ> champsObsoletes = _modele.GetChampsObsoletes().ToList();
            if (champsObsoletes.Any())
            {
                IsRespected = false;
                Description = Traduction.rs_ModeleContientChampsObsoletes;
                Detail = string.Join(Environment.NewLine, champsObsoletes.Select(h => h.Nom));
            }
        }
    }
}
