/*
 * Validation rule that fails when liste already holds the delegate's name, as decided by HasByNom,
 * with each entry used as its own name. The error text is the caller's message, or the translated
 * uniqueness message when the message is null or empty. Unlike NomInterdit, it does not verify in
 * its constructor.
 */
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.Collections.Generic;

namespace MyKernel.RUI.Commun.Regle
{
    public sealed class NomUniqueDansListe : RegleBase
    {
        private readonly Func<string> nomProvider;

        private readonly IEnumerable<string> liste;

        private readonly string messageErreur;

        public NomUniqueDansListe(Func<string> nom, IEnumerable<string> liste, string message = null)
        {
            nomProvider = nom;
            this.liste = liste;
            if (string.IsNullOrEmpty(message))
            {
                messageErreur = Traduction.rs_NomDoiventEtreUniques;
            }
            else
            {
                messageErreur = message;
            }
        }

        protected override void InternalVerifier()
        {
            if (liste.HasByNom(nomProvider(), m => m))
            {
                Description = messageErreur;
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
