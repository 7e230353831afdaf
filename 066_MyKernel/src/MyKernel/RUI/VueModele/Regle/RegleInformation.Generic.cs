/*
 * Wraps an information message as a rule that stays not respected, shows the information icon, and
 * gets its text from the parent through a delegate.
 */
using MyKernel.RUI.VueModele.MyEnum;
using System;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleInformation<T> : RegleBase
    {
        private readonly T parent;
        private readonly Func<T, string> descriptionGetter;

        public RegleInformation(T parent, Func<T, string> getDescription)
        {
            this.parent = parent;
            descriptionGetter = getDescription;
            RegleIcone = EnumRegleIcone.Information;

            // InternalVerifier never sets IsRespected, so it stays false and the message keeps
            // showing.
            IsRespected = false;

            Verifier();
        }

        protected override void InternalVerifier()
        {
            Description = descriptionGetter(parent);
        }
    }
}
