/*
 * Aggregate validation rule for a diffusion under construction. It collects the rules of whichever
 * single channel is configured, checking the channels in a fixed priority order. It then adds
 * warning rules for missing recipients, missing files, a missing error-mail recipient and a
 * missing sender. When anything was collected, the rule fails, and the descriptions and details of
 * the failing collected rules are joined into its own. Each run resets the result first, so it can
 * be re-run after every edit.
 */
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.RUI.VueModele;
using MyCore.FW.Helper;
using MyTranslation.FW;
using System.Linq;

internal sealed partial class DiffusionValidationRule : RegleBase
{
    #region private

    private readonly ConstructionDiffusionVM _objetVM;

    #endregion private

    #region constructeur

    internal DiffusionValidationRule(ConstructionDiffusionVM objetVM)
    {
        _objetVM = objetVM;
    }

    #endregion constructeur

    #region methode privee

    protected override void InternalVerifier()
    {
        // Reset on every run so a previous failure does not persist once the issues are fixed.
        IsRespected = true;
        Description = string.Empty;

        var listeRegleDestinataires = new System.Collections.Generic.List<RegleBase>();

        // Starts true so that, when no channel is configured, no missing-file warning is raised.
        bool hasFichier = true;

        // Only the first non-null channel in this chain is examined; for example, if both the
        // local network and email diffusions exist, only the local network one's rules and file
        // list count.
        if (_objetVM.DiffusionReseauLocal != null)
        {
            AjouterRegle(_objetVM.DiffusionReseauLocal.Regles, listeRegleDestinataires);
            if (_objetVM.DiffusionReseauLocal.ListeFichierDiffused.Count == 0)
            {
                hasFichier = false;
            }
        }
        else if (_objetVM.DiffusionCenter != null)
        {
            AjouterRegle(_objetVM.DiffusionCenter.Regles, listeRegleDestinataires);

            if (_objetVM.DiffusionCenter.ListeFichierDiffused.Count == 0)
            {
                hasFichier = false;
            }
        }
        else if (_objetVM.DiffusionServeurFTP != null)
        {
            AjouterRegle(_objetVM.DiffusionServeurFTP.Regles, listeRegleDestinataires);

            if (_objetVM.DiffusionServeurFTP.ListeFichierDiffused.Count == 0)
            {
                hasFichier = false;
            }
        }
        else if (_objetVM.DiffusionEmail != null)
        {
            AjouterRegle(_objetVM.DiffusionEmail.Regles, listeRegleDestinataires);

            if (_objetVM.DiffusionEmail.ListeFichierDiffused.Count == 0)
            {
                hasFichier = false;
            }
        }

        else if (_objetVM.DiffusionOneDrive != null)
        {
            AjouterRegle(_objetVM.DiffusionOneDrive.Regles, listeRegleDestinataires);

            if (_objetVM.DiffusionOneDrive.ListeFichierDiffused.Count == 0)
            {
                hasFichier = false;
            }
        }
        else if (_objetVM.DiffusionCenterBE != null)
        {
            AjouterRegle(_objetVM.DiffusionCenterBE.Regles, listeRegleDestinataires);

            if (_objetVM.DiffusionCenterBE.ListeFichierDiffused.Count == 0)
            {
                hasFichier = false;
            }
        }

        // Despite its name, this is true when there is at least one recipient or the diffusion is
        // public; the recipient warnings below apply only when it is false.
        bool diffusionPublicAvecPasDestinataire = _objetVM.Destinataires.Count > 0 || _objetVM.IsDiffusionPublicUndoRedo;

        if (!diffusionPublicAvecPasDestinataire)
        {
            // With no recipients and not public, any type other than local network, or local
            // network with an information email, warns at once. A local network diffusion without
            // an information email warns only if some diffused file's data kind is neither
            // SansMiseAJour nor FichierAvecContenuGras.
            if (_objetVM.TypeDiffusion != EnumTypeDiffusion.ReseauLocal || _objetVM.IsEnvoyerEmailInformation)
            {
                // Each lambda rule is verified straight away so that its IsRespected and
                // Description are filled before the join at the end.
                RegleLambda regle = new RegleLambda(() => new RetourAvecErreur(Traduction.rs_AucunDestinataireDiffusion), EnumRegleIcone.Warning);

                regle.Verifier();

                listeRegleDestinataires.Add(regle);
            }
            else if (_objetVM.GetFichiersDiffused().Any(f => !f.DonneeDuFichier.IsIn(EnumDonneeFichier.SansMiseAJour, EnumDonneeFichier.FichierAvecContenuGras)))
            {
                RegleLambda regle = new RegleLambda(() => new RetourAvecErreur(Traduction.rs_AucunDestinataireDiffusion), EnumRegleIcone.Warning);

                regle.Verifier();

                listeRegleDestinataires.Add(regle);
            }
        }

        // The missing-file warning is never raised for the CenterBE channel, even when its file
        // list is empty.
        if (!hasFichier && _objetVM.DiffusionCenterBE == null)
        {
            RegleLambda regle = new RegleLambda(() => new RetourAvecErreur(Traduction.rs_NeuPasEnvoyerDeMailSansFichier), EnumRegleIcone.Warning);

            regle.Verifier();

            listeRegleDestinataires.Add(regle);
        }

        // A public diffusion that sends error emails needs its error-mail recipient rule to pass.
        if (_objetVM.IsDiffusionPublicUndoRedo && _objetVM.IsEnvoyerEmailErreur && !_objetVM.EmailErreur.RegleEmailDestinataire.IsRespected)
        {
            RegleLambda regle = new RegleLambda(() => new RetourAvecErreur(Traduction.rs_AucunDestinataireDiffusionErreur), EnumRegleIcone.Warning);

            regle.Verifier();

            listeRegleDestinataires.Add(regle);
        }

        if (_objetVM.Expediteur == null)
        {
            RegleLambda regle = new RegleLambda(() => new RetourAvecErreur(Traduction.rs_AucunDestinataireDiffusion), EnumRegleIcone.Warning);

            regle.Verifier();

            listeRegleDestinataires.Add(regle);
        }

        // Any collected rule marks this rule as not respected, but only the non-respected ones
        // contribute text, so what AjouterRegle adds decides whether a valid channel still makes
        // this fail.
        if (listeRegleDestinataires.Any())
        {
            IsRespected = false;
            // The texts are joined with the separator returned by StringLookup for the fixed key,
            // and Detail is built the same way.
            Description = string.Join(StringLookup.Get(-1611807559), listeRegleDestinataires.Where(r => !r.IsRespected).Select(r => r.Description));
            Detail = string.Join(StringLookup.Get(-1611807559), listeRegleDestinataires.Where(r => !r.IsRespected).Select(r => r.Detail));
        }
    }

    #endregion methode privee
}
