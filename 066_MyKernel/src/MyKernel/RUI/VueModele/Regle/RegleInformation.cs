/*
 * Non-generic form of the information rule: it is never respected, and its text comes from a
 * parameterless delegate called on each verification.
 */
using MyKernel.RUI.VueModele.MyEnum;
using System;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleInformation : RegleBase
    {
        private readonly Func<string> descriptionFunc;

        public RegleInformation(Func<string> description)
        {
            descriptionFunc = description;
            RegleIcone = EnumRegleIcone.Information;

            IsRespected = false;

            // Called after the delegate that InternalVerifier reads has been stored.
            Verifier();
        }

        protected override void InternalVerifier()
        {
            Description = descriptionFunc();
        }
    }
}
