/*
 * Validation rule that fails when the delegate's name equals an entry in Liste, with case ignored
 * or not as chosen at construction; a null Liste always passes. The constructor verifies at once.
 * Liste can be replaced later, and the new list is used from the next verification.
 */
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.Commun.Regle
{
    public sealed class NomInterdit : RegleBase
    {
        private readonly Func<string> _Nom;

        private readonly bool _IgnoreCase;

        private IEnumerable<string> _Liste;

        public NomInterdit(Func<string> getNom, IEnumerable<string> liste, bool ignoreCase)
        {
            _Nom = getNom;
            Liste = liste;
            _IgnoreCase = ignoreCase;
            Verifier();
        }

        public IEnumerable<string> Liste
        {
            get { return _Liste; }
            set { _Liste = value; }
        }

        protected override void InternalVerifier()
        {
            // _Nom is called again for each entry compared.
            if (Liste != null && Liste.Any(m => string.Compare(m, _Nom(), _IgnoreCase) == 0))
            {
                Description = Traduction.rs_NomDoiventEtreUniques;
                IsRespected = false;
            }
            else
            {
                Description = string.Empty;
                IsRespected = true;
            }
        }
    }
}
