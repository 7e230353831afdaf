/*
 * Translates an object's name or description in place while keeping the untranslated text, so each
 * later translation is looked up from the original rather than from an earlier translation.
 * GetNomOriginal and GetDescriptionOriginal return the saved text when it is set, otherwise the
 * current one.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Interface;

public static class TraduisibleHelper
{
    public static string GetNomOriginal(this INomTraduisible traduisible)
    {
        if (!string.IsNullOrEmpty(traduisible.NomAvantTraduction))
        {
            return traduisible.NomAvantTraduction;
        }

        return traduisible.Nom;
    }

    private static string GetDescriptionOriginal(this IDescriptionTraduisible traduisible)
    {
        if (!string.IsNullOrEmpty(traduisible.DescriptionAvantTraduction))
        {
            return traduisible.DescriptionAvantTraduction;
        }

        return traduisible.Description;
    }

    public static void TraduireNom(this INomTraduisible traduisible, TraductionLangue traduction)
    {
        string? s = traduction.GetTraduction(traduisible.GetNomOriginal(), null);
        // A null lookup result leaves the object unchanged.
        if (s != null)
        {
            // Only the first translation stores the original, so a second translation does not
            // overwrite it with already translated text.
            if (string.IsNullOrEmpty(traduisible.NomAvantTraduction))
            {
                traduisible.NomAvantTraduction = traduisible.Nom;
            }

            traduisible.Nom = s;
        }
    }

    public static void TraduireDescription(this IDescriptionTraduisible traduisible, TraductionLangue traduction)
    {
        string? s = traduction.GetTraduction(traduisible.GetDescriptionOriginal(), null);
        if (s != null)
        {
            if (string.IsNullOrEmpty(traduisible.DescriptionAvantTraduction))
            {
                traduisible.DescriptionAvantTraduction = traduisible.Description;
            }

            traduisible.Description = s;
        }
    }
}
