/*
 * Fails with a caller-given message when a condition holds and a string, read through a delegate,
 * is null or empty.
 */
using System;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleStringVide : RegleBase
    {
        private readonly Func<string> _FuncString;
        private readonly Func<bool> _FuncCondition;
        private readonly string _MessageErreur;

        public RegleStringVide(Func<string> funcString, Func<bool> funcCondition, string messageErreur)
        {
            _FuncString = funcString;
            _FuncCondition = funcCondition;
            _MessageErreur = messageErreur;
        }

        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;

            // The condition is evaluated first, so the string delegate is not called when the
            // condition is false.
            if (_FuncCondition() && string.IsNullOrEmpty(_FuncString()))
            {
                IsRespected = false;
                Description = _MessageErreur;
            }
        }
    }
}
