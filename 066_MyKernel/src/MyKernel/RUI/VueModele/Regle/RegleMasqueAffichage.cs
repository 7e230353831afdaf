/*
 * Validates a custom display mask by asking a spreadsheet engine to translate it from local to
 * international form. InternalVerifier opens an Excel connection through FabriqueTableur and hands
 * it to Verifier(TableurBase). Callers that already hold a spreadsheet can call that method
 * directly.
 */
using MyException.FW.Classe;
using MyKernel.RUI.VueModele.Params;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleMasqueAffichage : RegleBase
    {
        private readonly MasqueAffichageVM _MasqueAffichage;

        public RegleMasqueAffichage(MasqueAffichageVM parent)
        {
            _MasqueAffichage = parent;
        }


        protected override void InternalVerifier()
        {
            // A non-custom mask needs no check and is always respected.
            if (!_MasqueAffichage.IsMasquePersonnalised)
            {
                IsRespected = true;
                Description = string.Empty;
                return;
            }

            if (!string.IsNullOrEmpty(_MasqueAffichage.Affichage))
            {
                // The using block disposes the connection result once translation is done; a
                // failed connection becomes the rule's error.
                using (var retour = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.Figer, true, false))
                {
                    if (!retour.IsOperationReussie)
                    {
                        IsRespected = false;
                        Description = retour.MessageErreur;
                        return;
                    }

                    Verifier(retour.Retour);
                }
            }
            else
            {
                IsRespected = false;
                Description = Traduction.rs_AttentionChaineCaracteresVide;
            }
        }

        public void Verifier(TableurBase tableur)
        {
            RetourAvecErreur<string> retour = tableur.TraduireDeMasqueLocalAInternationnal(_MasqueAffichage.Affichage);
            IsRespected = retour.IsOperationReussie;
            // The message is copied even on success, so Description is exactly what the
            // spreadsheet returns.
            Description = retour.MessageErreur;
        }
    }
}
