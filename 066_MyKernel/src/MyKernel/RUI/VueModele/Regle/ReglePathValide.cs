/*
 * Checks a user-supplied path in order: whether checking is on, emptiness, invalid characters,
 * mixed separators, a missing file name, and optionally validity on the server. Each failing step
 * sets its own message and stops. The path and the two switches are read through delegates each
 * time the rule is verified.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyTranslation.FW;
using System;
using System.Linq;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class ReglePathValide : RegleBase
    {
        private readonly PersistanceMySystemClientLecture _Persistance;
        private readonly IdentifiantConnexion _IdentifiantConnexion;
        private readonly Func<string> _Path;
        private readonly Func<bool> _IsVerifier;
        private readonly Func<bool> _IsVerifierSurServeur;
        private readonly string _Description;
        private readonly bool _IsCanBeVide;
        private readonly bool _IsDossier;


        public ReglePathValide(PersistanceMySystemClientLecture persistance, IdentifiantConnexion identifiantConnexion, Func<string> path,
            Func<bool> isVerifier, Func<bool> isVerifierSurServeur, string description, bool isCanBeVide = false, bool isDossier = false)
        {
            _Persistance = persistance;
            _IdentifiantConnexion = identifiantConnexion;
            _Path = path;
            _IsVerifier = isVerifier;
            _IsVerifierSurServeur = isVerifierSurServeur;
            _Description = description;
            _IsCanBeVide = isCanBeVide;
            _IsDossier = isDossier;
        }

        protected override void InternalVerifier()
        {
            // The path delegate is called even when checking is off.
            string path = _Path();

            IsRespected = true;

            if (!_IsVerifier())
            {
                return;
            }

            // The caller's description is used only for a required but empty path; an allowed
            // empty path skips every later check.
            if (!_IsCanBeVide && string.IsNullOrEmpty(path))
            {
                IsRespected = false;
                Description = _Description;
                return;
            }

            if(!string.IsNullOrEmpty(path))
            {
                if (path.IndexOfAny(PathHelper.GetInvalidPathChars()) >= 0)
                {
                    IsRespected = false;
                    // The message lists the invalid file-name characters except ':'.
                    Description = string.Format(Traduction.rs_NomDeFichierInvalide, path, PathHelper.GetInvalidFileNameChars().Where(c => c != ':').ConcatenerStruct(", "));
                    return;
                }

                // Example: "dir/sub\file.txt" mixes both separators and is refused; a path using
                // only one kind passes.
                if (path.Contains("/", StringComparison.OrdinalIgnoreCase) && path.Contains(@"\", StringComparison.OrdinalIgnoreCase))
                {
                    IsRespected = false;
                    Description = string.Format(Traduction.rs_LeCheminXEstInvalideSlashAntiSlash, path);
                    return;
                }

                // For a file path, an empty name from PathHelper.GetNomFichier is refused; folders
                // skip this check.
                if (!_IsDossier && PathHelper.GetNomFichier(path, true) == string.Empty)
                {
                    IsRespected = false;
                    Description = string.Format(Traduction.rs_LeCheminXEstInvalideNomEmplacementFichier, path);
                    return;
                }
                
                if (!string.IsNullOrEmpty(path) && _IsVerifierSurServeur())
                {
                    // The server's answer, using the stored connection identifier, replaces both
                    // the state and the message.
                    RetourAvecErreur retour = _Persistance.IsCheminValide(path, _IdentifiantConnexion);

                    IsRespected = retour.IsOperationReussie;
                    Description = retour.MessageErreur;
                }
            }
        }
    }
}
