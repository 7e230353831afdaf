/*
 * Turns placeholder variables into the token text that templates contain, and replaces those
 * tokens with runtime values. GetLibelle builds each token from a LibreOfficeConstants string
 * passed through AjouterAccolade, and every search and replacement below uses that token.
 * GetVariablesSelonType returns the subset of variables that a given context offers.
 * TraiterChaineAvecVariables and TraiterChaineCheminCSVAvecVariables walk all enum values and test
 * the untouched input for each token. They rewrite a working copy with the value from
 * ResolveVariableValue or ResolveCheminVariableValue. Date and time values go through GestionDate,
 * which reshapes them only when isPath is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumVariablesHelper
{
    /// <summary>
    /// Token for a variable: one LibreOfficeConstants string per enum value, then AjouterAccolade.
    /// An enum value without an arm throws ArgumentOutOfRangeException, and both replacement loops
    /// call this for every EnumVariables value, so a new member must get an arm here or every call
    /// to those loops fails.
    /// </summary>
    public static string GetLibelle(this EnumVariables variable)
    {
        var resultat = variable switch
            {
                EnumVariables.ElementName => LibreOfficeConstants.VAR_ELEMENT_NAME,
                EnumVariables.FirstName => LibreOfficeConstants.VAR_FIRST_NAME,
                EnumVariables.LastName => LibreOfficeConstants.VAR_LAST_NAME,
                EnumVariables.User => LibreOfficeConstants.VAR_USER,
                EnumVariables.FileName => LibreOfficeConstants.VAR_FILE_NAME,
                EnumVariables.Logs => LibreOfficeConstants.VAR_LOGS,
                EnumVariables.Errors => LibreOfficeConstants.VAR_ERRORS,
                EnumVariables.Date => LibreOfficeConstants.VAR_DATE,
                EnumVariables.Month => LibreOfficeConstants.VAR_MONTH,
                EnumVariables.Year => LibreOfficeConstants.VAR_YEAR,
                EnumVariables.Week => LibreOfficeConstants.VAR_WEEK,
                EnumVariables.Week_WW => LibreOfficeConstants.VAR_WEEK_WW,
                EnumVariables.WeekOfTheMonth => LibreOfficeConstants.VAR_WEEK_OF_THE_MONTH,
                EnumVariables.Time => LibreOfficeConstants.VAR_TIME,
                EnumVariables.DriveLink => LibreOfficeConstants.VAR_DRIVE_LINK,
                EnumVariables.Day => LibreOfficeConstants.VAR_DAY,
                EnumVariables.DossierServeur => LibreOfficeConstants.VAR_DRIVE_LINK_PATH,
                EnumVariables.LinkCenterBE => LibreOfficeConstants.VAR_LINK_CENTER_BE,
                EnumVariables.VersionCenterBE => LibreOfficeConstants.VAR_VERSION_CENTER_BE,
                _ => throw new ArgumentOutOfRangeException("Cas non prevu"),
            };

        // Templates are matched against this transformed form, never against the raw constant.
        resultat = resultat.AjouterAccolade();

        return resultat;
    }

    /// <summary>
    /// Every defined EnumVariables value, as listed by EnumHelper.GetValeurs; used for
    /// EnumTypeVariables.Toutes.
    /// </summary>
    private static IEnumerable<EnumVariables> GetAllVariables()
    {
        return EnumHelper.GetValeurs<EnumVariables>();
    }

    /// <summary>
    /// Lazy iterator of the Data context variables: file name, date and time parts, drive links,
    /// server folder and the two CenterBE values, but no user, element, log or error values.
    /// </summary>
    private static IEnumerable<EnumVariables> GetDataVariables()
    {
        yield return EnumVariables.FileName;
        yield return EnumVariables.Date;
        yield return EnumVariables.Day;
        yield return EnumVariables.Month;
        yield return EnumVariables.Year;
        yield return EnumVariables.Week;
        yield return EnumVariables.Week_WW;
        yield return EnumVariables.WeekOfTheMonth;
        yield return EnumVariables.Time;
        yield return EnumVariables.DriveLink;
        yield return EnumVariables.DossierServeur;
        yield return EnumVariables.LinkCenterBE;
        yield return EnumVariables.VersionCenterBE;
    }

    /// <summary>
    /// Date and time parts only; each is also handled by ResolveCheminVariableValue, so a template
    /// limited to this set can go through TraiterChaineCheminCSVAvecVariables without throwing.
    /// </summary>
    private static IEnumerable<EnumVariables> GetOneDriveVariables()
    {
        yield return EnumVariables.Date;
        yield return EnumVariables.Day;
        yield return EnumVariables.Month;
        yield return EnumVariables.Year;
        yield return EnumVariables.Week;
        yield return EnumVariables.Week_WW;
        yield return EnumVariables.WeekOfTheMonth;
        yield return EnumVariables.Time;
    }

    /// <summary>
    /// Messenger emails: file and element names, date and time parts, server folder and both
    /// CenterBE values, but no user or log fields.
    /// </summary>
    private static IEnumerable<EnumVariables> GetEmailMessengerVariables()
    {
        yield return EnumVariables.FileName;
        yield return EnumVariables.ElementName;
        yield return EnumVariables.Time;
        yield return EnumVariables.Date;
        yield return EnumVariables.Day;
        yield return EnumVariables.Month;
        yield return EnumVariables.Year;
        yield return EnumVariables.Week;
        yield return EnumVariables.Week_WW;
        yield return EnumVariables.WeekOfTheMonth;
        yield return EnumVariables.DossierServeur;
        yield return EnumVariables.VersionCenterBE;
        yield return EnumVariables.LinkCenterBE;
    }

    /// <summary>
    /// Error emails: the only one of these yield-based sets that offers Errors, and it leaves out
    /// FileName, DriveLink, DossierServeur and LinkCenterBE.
    /// </summary>
    private static IEnumerable<EnumVariables> GetEmailErrorVariables()
    {
        yield return EnumVariables.ElementName;
        yield return EnumVariables.Errors;
        yield return EnumVariables.Time;
        yield return EnumVariables.Date;
        yield return EnumVariables.Day;
        yield return EnumVariables.Month;
        yield return EnumVariables.Year;
        yield return EnumVariables.Week;
        yield return EnumVariables.Week_WW;
        yield return EnumVariables.WeekOfTheMonth;
        yield return EnumVariables.VersionCenterBE;
    }

    /// <summary>
    /// Attachment emails: the only yield-based set with the user fields and Logs;
    /// ResolveVariableValue always turns Logs into an empty string.
    /// </summary>
    private static IEnumerable<EnumVariables> GetEmailAttachmentVariables()
    {
        yield return EnumVariables.ElementName;
        yield return EnumVariables.FirstName;
        yield return EnumVariables.LastName;
        yield return EnumVariables.User;
        yield return EnumVariables.FileName;
        yield return EnumVariables.Logs;
        yield return EnumVariables.Time;
        yield return EnumVariables.Date;
        yield return EnumVariables.Day;
        yield return EnumVariables.Month;
        yield return EnumVariables.Year;
        yield return EnumVariables.Week;
        yield return EnumVariables.Week_WW;
        yield return EnumVariables.WeekOfTheMonth;
    }

    /// <summary>
    /// Maps a context to its variable set, and CenterBE delegates to GetEnumVariablesForLinkCenter.
    /// The iterator-based sets are rebuilt on each enumeration. An unlisted EnumTypeVariables value
    /// throws ArgumentOutOfRangeException naming the argument.
    /// </summary>
    public static IEnumerable<EnumVariables> GetVariablesSelonType(EnumTypeVariables typeVariables)
    {
        return typeVariables switch
            {
                EnumTypeVariables.Toutes => GetAllVariables(),
                EnumTypeVariables.EmailMessenger => GetEmailMessengerVariables(),
                EnumTypeVariables.EmailMessengerMailErreur => GetEmailErrorVariables(),
                EnumTypeVariables.EmailMessengerPieceJointe => GetEmailAttachmentVariables(),
                EnumTypeVariables.Data => GetDataVariables(),
                EnumTypeVariables.OneDrive => GetOneDriveVariables(),
                EnumTypeVariables.CenterBE => GetEnumVariablesForLinkCenter(),
                _ => throw new ArgumentOutOfRangeException(nameof(typeVariables), typeVariables, null),
            };
    }

    /// <summary>
    /// Replaces every token found in chaine, except tokens of variables listed in
    /// variablesNotEvaluate, which stay as written. The test reads the original chaine while
    /// Remplacer rewrites chaineTraite, so text inserted by one substitution never triggers a match
    /// on its own. Example: with a date of 5 March and a chaine holding the Day and Month tokens,
    /// they become "05" and "03". variablesNotEvaluate is read only after a token is found, but it
    /// must then be non-null.
    /// </summary>
    public static string TraiterChaineAvecVariables(string chaine, Utilisateur? user, string nomElement, string nomFichier, string logErreur, DateTime date, bool isPath, string dossierServeur, List<string> links, string versionCenterBE, string lienCenterBE, List<EnumVariables> variablesNotEvaluate)
    {
        var chaineTraite = chaine;

        foreach (var variable in EnumHelper.GetValeurs<EnumVariables>())
        {
            //Si on fait chaine.IsChaineAvecVariables sur chaineTraite on pourrait boucler a l'infini.
            if (chaine.Contains(variable.GetLibelle())&& !variable.IsIn(variablesNotEvaluate.ToArray()))
            {
                // Values are resolved only for tokens that are present, so an argument tied to an
                // absent token is never read.
                chaineTraite = chaineTraite.Remplacer(variable.GetLibelle(), ResolveVariableValue(variable, user, nomElement, nomFichier, logErreur, date, isPath, dossierServeur, links, versionCenterBE, lienCenterBE));
            }
        }

        return chaineTraite;
    }

    /// <summary>
    /// Path variant of the same scan over all enum values. Only FileName and the eight date and
    /// time variables resolve; any other token found in chaine makes ResolveCheminVariableValue
    /// throw ArgumentOutOfRangeException. Detection with Contains is case-sensitive, while the
    /// replacement is asked to ignore case.
    /// </summary>
    public static string TraiterChaineCheminCSVAvecVariables(string chaine, DateTime date, bool isPath)
    {
        var chaineTraite = chaine;

        foreach (var variable in EnumHelper.GetValeurs<EnumVariables>())
        {
            if (chaine.Contains(variable.GetLibelle()))
            {
                chaineTraite = chaineTraite.Remplacer(variable.GetLibelle(), ResolveCheminVariableValue(variable, chaine, date, isPath), StringComparison.OrdinalIgnoreCase);
            }
        }

        return chaineTraite;
    }

    /// <summary>
    /// True as soon as one token appears in chaine (ordinal Contains); an empty variables sequence
    /// gives false.
    /// </summary>
    public static bool IsChaineAvecVariables(string chaine, IEnumerable<EnumVariables> variables)
    {
        return variables.Any(variable => chaine.Contains(variable.GetLibelle()));
    }

    /// <summary>
    /// Value for one token. Without a user, FirstName, LastName and User return their own token, so
    /// the placeholder survives unchanged. User prefers Login and falls back to GetNomComplet when
    /// Login is null or empty. The "00" formats only set a minimum of two digits: day 5 gives "05",
    /// year 2024 stays "2024", and week 7 gives "7" for Week and "07" for Week_WW.
    /// </summary>
    private static string ResolveVariableValue(EnumVariables variable, Utilisateur? user, string nomElement, string nomFichier, string logErreur, DateTime date, bool isPath, string dossierServeur, IReadOnlyCollection<string> links, string versionCenterBE, string lienCenterBE)
    {
        // Week numbers come from DateTimeHelper, DriveLink from GetLinks, and DossierServeur
        // passes through InsureSeparatorFinal; an enum value without an arm throws.
        return variable switch
            {
                EnumVariables.ElementName => nomElement,
                EnumVariables.FirstName => user != null ? user.Prenom : EnumVariables.FirstName.GetLibelle(),
                EnumVariables.LastName => user != null ? user.NomUtilisateur : EnumVariables.LastName.GetLibelle(),
                EnumVariables.User => user != null ? (!string.IsNullOrEmpty(user.Login) ? user.Login : user.GetNomComplet()) : EnumVariables.User.GetLibelle(),
                EnumVariables.FileName => nomFichier,
                EnumVariables.Logs => "",
                EnumVariables.Errors => logErreur,

                EnumVariables.Date => GestionDate(date.ToShortDateString(), isPath),
                EnumVariables.Day => date.Day.ToString("00"),
                EnumVariables.Month => date.Month.ToString("00"),
                EnumVariables.Year => date.Year.ToString("00"),
                EnumVariables.Week => DateTimeHelper.WeekOfTheYear(date).ToString() ,
                EnumVariables.Week_WW => DateTimeHelper.WeekOfTheYear(date).ToString("00") ,
                EnumVariables.WeekOfTheMonth => DateTimeHelper.WeekOfTheMonth(date).ToString() ,
                EnumVariables.Time => GestionDate(date.ToShortTimeString(), isPath),
                EnumVariables.DriveLink => GetLinks(links),

                EnumVariables.DossierServeur => dossierServeur.InsureSeparatorFinal(),
                EnumVariables.VersionCenterBE => versionCenterBE,
                EnumVariables.LinkCenterBE => lienCenterBE,
                _ => throw new ArgumentOutOfRangeException("Cas non prevu"),
            };
    }

    /// <summary>
    /// Reduced resolver for path templates: FileName plus the date and time parts, formatted as in
    /// ResolveVariableValue; every other variable throws.
    /// </summary>
    private static string ResolveCheminVariableValue(EnumVariables variable, string nomFichier, DateTime date, bool isPath)
    {
        return variable switch
            {
                EnumVariables.FileName => nomFichier,
                EnumVariables.Date => GestionDate(date.ToShortDateString(), isPath),
                EnumVariables.Day => date.Day.ToString("00"),
                EnumVariables.Month => date.Month.ToString("00"),
                EnumVariables.Year => date.Year.ToString("00"),
                EnumVariables.Week => DateTimeHelper.WeekOfTheYear(date).ToString(),
                EnumVariables.Week_WW => DateTimeHelper.WeekOfTheYear(date).ToString("00"),
                EnumVariables.WeekOfTheMonth => DateTimeHelper.WeekOfTheMonth(date).ToString(),
                EnumVariables.Time => GestionDate(date.ToShortTimeString(), isPath),
                _ => throw new ArgumentOutOfRangeException("Cas non prevu"),
            };
    }

    /// <summary>
    /// The short date or time text follows the current culture; when isPath is set, it is passed to
    /// ToNomBonPourFichier with '-' for both character arguments before use in a path.
    /// </summary>
    private static string GestionDate(string date, bool isPath)
    {
        if (isPath)
        {
            return date.ToNomBonPourFichier('-', '-', null);
        }
        return date;
    }

    /// <summary>
    /// Builds an HTML fragment with one anchor per link, using the link as both href and text, each
    /// preceded by a space and followed by &lt;br&gt;. Links a and b give " &lt;a
    /// href="a"&gt;a&lt;/a&gt;&lt;br&gt; &lt;a href="b"&gt;b&lt;/a&gt;&lt;br&gt;". A null or empty
    /// collection gives an empty string.
    /// </summary>
    private static string GetLinks(IReadOnlyCollection<string> links)
    {
        string link = string.Empty;

        if (links != null)
        {
            foreach (var lien in links)
            {
                link = $"{link} <a href=\"{lien}\">{lien}</a><br>";
            }
        }

        return link;
    }
}
