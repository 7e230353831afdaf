/*
 * Turns a view model and a validation delegate into a rule. The constructor runs Verifier right
 * away, so the state is current once the rule exists. Each check copies the delegate's success
 * flag, message and detail.
 */
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using System;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleVM<T> : RegleBase where T : IVueModeleBase
    {
        private readonly T _VueModele;
        private readonly Func<T, MyException.FW.Classe.RetourAvecErreur> _IsValide;

        public RegleVM(T vm, Func<T, MyException.FW.Classe.RetourAvecErreur> isValide)
        {
            _VueModele = vm;
            _IsValide = isValide;

            Verifier();
        }

        protected override void InternalVerifier()
        {
            var result = _IsValide(_VueModele);
            IsRespected = result.IsOperationReussie;
            Description = result.MessageErreur;
            Detail = result.DetailErreur;
        }
    }
}
