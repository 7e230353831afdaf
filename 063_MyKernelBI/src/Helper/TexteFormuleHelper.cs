using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;

namespace MyKernel.BI.Helper;

public static class TexteFormuleHelper
{
    /// <summary>
    /// Enlève les # qui ne sont pas dans des chaines de caractères de la formule
    /// </summary>
    public static string OterDieseSiNecessaire(this string texte)
    {
        // Even indexes after splitting on '"' lie outside quotes, so only those parts lose their
        // #. Example: a#"b#"c# gives a"b#"c.
        var splitQuote = texte.Split('"');

        for (var i = 0; i < splitQuote.Length; i += 2) splitQuote[i] = splitQuote[i].OterDiese();

        var retour = splitQuote[0];

        if (splitQuote.Length > 0)
            for (var i = 1; i < splitQuote.Length; i++)
                retour += "\"" + splitQuote[i];

        return retour;
    }

    /// <summary>
    /// Extraction des noms des champs contenus dans la formule fournie en paramètre
    /// </summary>
    public static IEnumerable<Tuple<string, bool>> RechercherChampsDansFormule(string formule, bool isQuoteString)
    {
        // Returns each field name with true when written as [[name]] and false for [name]. A name
        // already seen in the same form is not added again.
        var nextPositionCrochetOuvrant = 0;

        var closingBracketPosition = 0;

        var champsDansFormule = new List<Tuple<string, bool>>();

        // Stops when no further '[' is found or a '[' has no matching ']'; an unclosed bracket
        // ends the scan.
        while (nextPositionCrochetOuvrant != -1 && closingBracketPosition != -1)
        {
            //Recherche de la position du prochain crochet ouvrant
            nextPositionCrochetOuvrant = formule.PositionCaractere('[', 1, 0,
                closingBracketPosition, isQuoteString);

            if (nextPositionCrochetOuvrant != -1)
            {
                //Si on a trouvé un crochet ouvrant, recherche de la position du prochain crochet fermant
                closingBracketPosition =
                    formule.PositionCaractere(']', 1, 0, nextPositionCrochetOuvrant, isQuoteString);

                if (closingBracketPosition != -1)
                {
                    // For [[abc]] the name is taken two characters in and three shorter, giving
                    // abc.
                    var multiCrochet = formule[nextPositionCrochetOuvrant + 1] == '[' &&
                                       formule[closingBracketPosition - 1] == ']';

                    // On ne continue le traitement que si le caractère précédant le "[" n'est pas exclu
                    if (nextPositionCrochetOuvrant == 0 ||
                        formule[nextPositionCrochetOuvrant - 1].ToString().ToLower() != "@" &&
                        formule[nextPositionCrochetOuvrant - 1].ToString().ToLower() != "asql:")
                    {
                        string champNom;

                        if (multiCrochet) champNom = formule.Substring(nextPositionCrochetOuvrant + 2,
                            closingBracketPosition - nextPositionCrochetOuvrant - 3);
                        else
                            champNom = formule.Substring(nextPositionCrochetOuvrant + 1,
                                closingBracketPosition - nextPositionCrochetOuvrant - 1);

                        //On ne le traite que s'il n'est pas déjà dans notre liste des noms de champs
                        if (!champsDansFormule.Any(c => c.Item1 == champNom)
                            //ou s'il y est mais avec un simple crochet alors qu'il a été spécifié avec un double crochet (CLOUDBI-114)
                            || champsDansFormule.First(c => c.Item1 == champNom).Item2 != multiCrochet)
                            champsDansFormule.Add(new Tuple<string, bool>(champNom, multiCrochet));
                    }

                    // Search restarts just past the closing bracket so the same pair is not found
                    // again.
                    closingBracketPosition += 1;
                }
            }
        }

        return champsDansFormule;
    }
}
