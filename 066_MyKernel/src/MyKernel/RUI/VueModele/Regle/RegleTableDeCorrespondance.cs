/*
 * Checks a mapping table for duplicate key names in its rows and duplicate column header names,
 * reporting each kind on its own line.
 */
using MyTranslation.FW;
using System;
using System.Linq;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleTableDeCorrespondance : RegleBase
    {
        private readonly TableCorrespondanceVM _TableCorrespondanceVM;

        public RegleTableDeCorrespondance(TableCorrespondanceVM parent)
        {
            _TableCorrespondanceVM = parent;
        }

        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = null;

            // Compares the count with the distinct count, case-sensitively under the current
            // culture. Keys "A", "B", "A" give 3 against 2, so an error is reported; "A" and "a"
            // count as different.
            if (_TableCorrespondanceVM.Lignes != null && _TableCorrespondanceVM.Lignes.Count != _TableCorrespondanceVM.Lignes.Select(x => x.Clef.Nom).Distinct(StringComparer.CurrentCulture).Count())
            {
                IsRespected = false;
                Description = string.Format(Traduction.rs_TableXContientClesDouble, _TableCorrespondanceVM.Nom);
            }

            if (_TableCorrespondanceVM.NomColonnes != null && _TableCorrespondanceVM.NomColonnes.Count != _TableCorrespondanceVM.NomColonnes.Select(x => x.Nom).Distinct(StringComparer.CurrentCulture).Count())
            {
                // A newline is added only after the key error's text; Description starts null,
                // which concatenation treats as empty.
                if (!IsRespected)
                {
                    Description += Environment.NewLine;
                }

                IsRespected = false;
                Description += string.Format(Traduction.rs_TableXContientEntetesDouble, _TableCorrespondanceVM.Nom);
            }
        }
    }
}
