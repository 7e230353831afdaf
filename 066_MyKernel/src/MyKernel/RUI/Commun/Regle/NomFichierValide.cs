/*
 * Validation rule for file names: InternalVerifier reads the name through the supplied delegate on
 * each check and applies the static VerifierNom, which callers can also use directly. Checks run
 * in a fixed order, and the first failure wins: empty name, invalid file name characters, reserved
 * file names, then an optional list of names already in use. The rule's description takes the
 * error message of the failed check.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.RUI.Commun.Regle
{
    public sealed class NomFichierValide : RegleBase
    {
        private readonly Func<string> _Nom;

        private readonly bool _IsAutoriseNomVide;

        public NomFichierValide(Func<string> getNom, bool isAutoriseNomVide)
        {
            _Nom = getNom;
            _IsAutoriseNomVide = isAutoriseNomVide;
        }

        protected override void InternalVerifier()
        {
            RetourAvecErreur retour = VerifierNom(_Nom(), _IsAutoriseNomVide);
            IsRespected = retour.IsOperationReussie;
            Description = retour.MessageErreur;
        }

        public static RetourAvecErreur VerifierNom(string nom, bool isAutoriseNomVide, List<string> nomsInterdit = null)
        {
            RetourAvecErreur retour;
            // Whitespace-only names count as empty. When empty names are allowed, a null name
            // skips every later check and succeeds.
            if (!isAutoriseNomVide && string.IsNullOrWhiteSpace(nom))
            {
                retour = new RetourAvecErreur(false, Traduction.rs_LeNomNePeutPasEtreVide, null, false, null);
            }
            else if (nom != null && nom.IndexOfAny(PathHelper.GetInvalidFileNameChars()) >= 0)
            {
                // The message lists the invalid characters joined by ", ", leaving out control
                // characters.
                retour = new RetourAvecErreur(false, string.Format(Traduction.rs_NomDeFichierInvalide, nom, PathHelper.GetInvalidFileNameChars().Where(c => !char.IsControl(c)).ConcatenerStruct(", ")), null, false, null);
            }
            else if (nom != null && nom.IsInIgnoreCase(FileHelper.ListNomFichiersInterdits))
            {
                retour = new RetourAvecErreur(false, string.Format(Traduction.rs_NomDeFichierInterdit, nom, FileHelper.ListNomFichiersInterdits.Concatener(",")), null, false, null);
            }
            else if (nomsInterdit != null && nomsInterdit.Contains(nom, StringComparer.OrdinalIgnoreCase))
            {
                retour = new RetourAvecErreur(false, Traduction.rs_CeNomEstDejaUtilised, null, false, null);
            }
            else
            {
                retour = RetourAvecErreur.OperationReussie;
            }
            return retour;
        }
    }
}
