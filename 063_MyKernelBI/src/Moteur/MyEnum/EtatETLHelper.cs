/*
 * Extension methods classify EnumEtatProgression values and map them to display strings. IsErreur
 * and IsProbleme each pair a state with its finished counterpart, and IsTermined marks the end
 * states. GetLibelle gives a label per state, and GetStatusETL overrides five states with its own
 * wording before falling back to GetLibelle.
 */
using MyTranslation.FW;
using System;


namespace MyKernel.BI.Moteur.MyEnum
{
    public static class EtatETLHelper
    {
        public static bool IsErreur(this EnumEtatProgression progression)
        {
            switch (progression)
            {
                case EnumEtatProgression.Erreur:
                // A run that finished with errors still counts as an error.
                case EnumEtatProgression.TermineAvecErreur:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsProbleme(this EnumEtatProgression progression)
        {
            switch (progression)
            {
                case EnumEtatProgression.Probleme:
                case EnumEtatProgression.TermineAvecProbleme:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Annule counts as finished, while Erreur and Probleme alone do not.
        /// </summary>
        public static bool IsTermined(this EnumEtatProgression progression)
        {
            switch (progression)
            {
                case EnumEtatProgression.Termine:
                case EnumEtatProgression.TermineAvecProbleme:
                case EnumEtatProgression.TermineAvecErreur:
                case EnumEtatProgression.Annule:
                    return true;
                default:
                    return false;
            }
        }

        public static string GetLibelle(this EnumEtatProgression etat)
        {
            switch (etat)
            {
                // Inconnu uses a fixed literal rather than a Traduction string.
                case EnumEtatProgression.Inconnu:
                    {
                        return "Inconnu";
                    }
                case EnumEtatProgression.EnCours:
                    {
                        return Traduction.rs_EnCours;
                    }
                case EnumEtatProgression.Termine:
                    {
                        return Traduction.rs_Termine;
                    }
                // The running and finished variants of a problem or error share one label.
                case EnumEtatProgression.Probleme:
                case EnumEtatProgression.TermineAvecProbleme:
                    {
                        return Traduction.rs_Probleme;
                    }
                case EnumEtatProgression.Erreur:
                case EnumEtatProgression.TermineAvecErreur:
                    {
                        return Traduction.rs_Erreur;
                    }
                case EnumEtatProgression.Annule:
                    {
                        return Traduction.rs_Annule;
                    }
                case EnumEtatProgression.EnPause:
                    {
                        return Traduction.rs_EnPause;
                    }
                case EnumEtatProgression.EnAttente:
                    {
                        return Traduction.rs_EnAttente;
                    }
                default:
                    // Any other value throws, and GetStatusETL propagates this through its
                    // fallback.
                    throw new ArgumentOutOfRangeException(nameof(etat));
            }
        }

        public static string GetStatusETL(this EnumEtatProgression etat)
        {
            switch (etat)
            {
                case EnumEtatProgression.Inconnu:
                    {
                        // An unknown state is shown with the rs_Pret string in ETL status.
                        return Traduction.rs_Pret;
                    }
                case EnumEtatProgression.EnCours:
                    {
                        return Traduction.rs_EnCours;
                    }
                case EnumEtatProgression.Termine:
                    {
                        return Traduction.rs_OK;
                    }
                case EnumEtatProgression.TermineAvecProbleme:
                    {
                        return Traduction.rs_Avertissement;
                    }
                case EnumEtatProgression.TermineAvecErreur:
                    {
                        return Traduction.rs_Erreurs;
                    }
                default:
                    // The remaining states keep their GetLibelle label. So Probleme shows
                    // rs_Probleme, while TermineAvecProbleme shows rs_Avertissement.
                    return etat.GetLibelle();
            }
        }
    }
}
