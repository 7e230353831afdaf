/*
 * Validation rule for a project name, reading the name and the existing names through delegates so
 * each check uses current values. Checks run in a fixed order and stop at the first failure. They
 * cover an empty or blank name, invalid file-name characters, a forbidden file name and the
 * project-name pattern. The last check is a case-insensitive clash with existing names. Unlike the
 * obsolete-field rule, the constructor does not run a check.
 */
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeRix.RUI.VueModele
{
    public sealed class RegleNomProjet : RegleBase
    {
        private readonly Func<string> _getNom;

        private readonly Func<IEnumerable<string>> _getNomsProjetsExistants;

        public RegleNomProjet(Func<string> getNom, Func<IEnumerable<string>> getNomsProjetsExistants)
        {
            _getNom = getNom;
            _getNomsProjetsExistants = getNomsProjetsExistants;
        }

        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;
            string nom = _getNom();
            // The Trim test also rejects a name made only of spaces, such as "   ", which
            // IsNullOrEmpty accepts.
            if (string.IsNullOrEmpty(nom) || nom.Trim().Length == 0)
            {
                IsRespected = false;
                Description = Traduction.rs_VeuillezSpecifierNomProjet;
                return;
            }
            if (nom.IndexOfAny(PathHelper.GetInvalidFileNameChars()) >= 0)
            {
                IsRespected = false;
                // Backslash is left out of the character list shown in the message, but a name
                // containing it is still rejected by the test above.
                Description = string.Format(Traduction.rs_NomDeFichierInvalide, nom, EnumerableHelper.ConcatenerStruct(PathHelper.GetInvalidFileNameChars().Where(h => h != '\\'), c.cl(612711155)));
                return;
            }
            if (nom.IsInIgnoreCase(FileHelper.ListNomFichiersInterdits))
            {
                IsRespected = false;
                Description = string.Format(Traduction.rs_NomDeFichierInterdit, nom, EnumerableHelper.Concatener(FileHelper.ListNomFichiersInterdits, c.cl(612711137)));
                return;
            }
            if (!RegexHelper.IsNomProjetValide(nom))
            {
                IsRespected = false;
                Description = string.Format(Traduction.rs_Nom0InvalideNeDoitPasContenirDeSymbolesOuCaracteresSpeciaux, nom);
                return;
            }
            IEnumerable<string> nomsExistants = _getNomsProjetsExistants.Invoke();
            // A null list of existing names skips the duplicate check. The comparison uses the
            // current culture and ignores case, so "Ventes" clashes with an existing "ventes".
            if (nomsExistants != null && nomsExistants.Any((string fileName) => fileName.Equals(nom, StringComparison.CurrentCultureIgnoreCase)))
            {
                IsRespected = false;
                Description = string.Format(Traduction.rs_ProjetMemeNomExisteSurServeurX, nom);
            }
        }
    }
}
