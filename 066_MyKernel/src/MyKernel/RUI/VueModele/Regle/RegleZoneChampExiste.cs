using MyKernel.BI.Execution.Formule;
using MyTranslation.FW;
using System;

namespace MyKernel.RUI.VueModele.Regle
{
    /// <summary>
    /// Verifie la validité d'une formule par rapport au classeur (les zones existent)
    /// </summary>
    public sealed class RegleZoneChampExiste : RegleBase
    {
        /// <summary>
        /// Read through a delegate so each check sees the current formula rather than the one at
        /// construction time.
        /// </summary>
        private readonly Func<FormuleBase?> _Formule;
        private readonly ElementsTableur _ElementsTableur;
        private readonly bool _IsVerifierZoneTempReel;
        /// <summary>
        /// Holds the rule only weakly, so the workbook does not keep the rule alive.
        /// </summary>
        private readonly EventHandler<ElementsTableurEventArgs>? _AbonnementFaible;

        /// <summary>
        /// Regle sur la validation d'une formule au vu du classeur
        /// </summary>
        /// <param name="formule">La formule à valider</param>
        /// <param name="elementsTableur">Le contenu du classeur (zones, champs)</param>
        /// <param name="isVerifierZoneTempReel">Si les zones sont vérifié au fur et à mesure de leur ajout dans le tableau</param>
        public RegleZoneChampExiste(Func<FormuleBase?> formule, ElementsTableur elementsTableur, bool isVerifierZoneTempReel)
        {
            _Formule = formule;
            _ElementsTableur = elementsTableur;
            _IsVerifierZoneTempReel = isVerifierZoneTempReel;

            // In real-time mode the rule listens to workbook changes; without this flag zones
            // added later are only seen on an explicit check.
            if (_IsVerifierZoneTempReel)
            {
                _AbonnementFaible = AbonnerFaiblement(new WeakReference<RegleZoneChampExiste>(this));
                _ElementsTableur.ElementsChanged += _AbonnementFaible;
            }

            Verifier();
        }

        private static EventHandler<ElementsTableurEventArgs> AbonnerFaiblement(WeakReference<RegleZoneChampExiste> reference)
        {
            return (sender, e) =>
            {
                if (reference.TryGetTarget(out var cible))
                    cible._ElementsTableurOnElementsChanged(sender, e);
            };
        }

        /// <summary>
        /// The finalizer only runs once nothing references this rule; the workbook only holds it
        /// weakly, so the finalizer can remove the handler from the workbook.
        /// </summary>
        ~RegleZoneChampExiste()
        {
            if (_AbonnementFaible != null)
                _ElementsTableur.ElementsChanged -= _AbonnementFaible;
        }

        private void _ElementsTableurOnElementsChanged(object? sender, ElementsTableurEventArgs e)
        {
            // Only zone changes matter here; field changes alone do not re-check the rule.
            if (e.IsZonesChanged)
                VerifierAsync();
        }

        protected override void InternalVerifier()
        {
            FormuleBase? formule = _Formule();
            // With no formula the previous state and message are kept unchanged.
            if (formule is null)
                return;

            foreach (FormuleZone formuleZone in formule.EnumererFormulesZone())
            {
                var zone = _ElementsTableur.GetZone(formuleZone.NomZone, null);
                if (zone is null)
                {
                    IsRespected = false;
                    Description = string.Format(Traduction.rs_LaZoneXExistePasDansClasseur, formuleZone.NomZone);
                    // Stops at the first missing zone, so only that one name is reported even if
                    // several are missing.
                    return;
                }
            }

            IsRespected = true;
            Description = string.Empty;
        }
    }
}
