/*
 * Wraps a logged error detail for display, exposing raw fields to internal callers and
 * reformatting the date, time and error text for the user's culture.
 */
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;
using System.Globalization;

namespace MyKernel.RUI.VueModele;

public sealed class LogDetailErreurVM : VueModeleBase<LogDetailErreur>
{
    internal LogDetailErreurVM(LogDetailErreur objetBinded) : base(objetBinded)
    {
    }
    internal string GetServeurVersion()
    {
        return this.ObjetBinded.ServeurVersion;
    }
    internal string GetClientVersion()
    {
        return this.ObjetBinded.ClientVersion;
    }
    internal string GetProduit()
    {
        return this.ObjetBinded.Produit;
    }
    internal string GetNomProjet()
    {
        return this.ObjetBinded.NomProjet;
    }
    internal string GetNomObjet()
    {
        return this.ObjetBinded.NomObjet;
    }

    public string DateFormatCulture
    {
        get
        {
            // Stored dates are read with en-GB rules (day before month) whatever the current
            // culture, then shown as the current culture's short date; unparsable text is returned
            // unchanged.
            var cultureStorage = CultureInfo.CreateSpecificCulture(@"en-GB");
            if(DateTime.TryParse(this.ObjetBinded.Date, cultureStorage, DateTimeStyles.None, out var result))
            {
                return result.ToString("d", CultureInfo.CurrentCulture);
            }

            return this.ObjetBinded.Date;
        }
    }

    public string TimeFormatCulture
    {
        get
        {
            // Same approach as DateFormatCulture, but the output always uses the 24-hour HH:mm:ss
            // pattern.
            var cultureStorage = CultureInfo.CreateSpecificCulture(@"en-GB");
            if(DateTime.TryParse(this.ObjetBinded.Time, cultureStorage, DateTimeStyles.None, out var result))
            {
                return result.ToString("HH:mm:ss", CultureInfo.CurrentCulture);
            }

            return this.ObjetBinded.Time;
        }
    }

    public string NombreDeLigne
    {
        get => ObjetBinded.NombreDeLigne;
    }

    public string Erreur
    {
        get
        {
            var retour = this.ObjetBinded.Erreur;
            // Recipients, when present, are appended after a blank line with a translated label
            // and a trailing newline; otherwise the error text is returned as stored.
            if (!string.IsNullOrEmpty(this.ObjetBinded.Destinataires))
            {
                retour += "\n\n" + Traduction.rs_DestinatairesDiffusion + " : " + this.ObjetBinded.Destinataires + "\n";
            }
            return retour;
        }
    }
}
