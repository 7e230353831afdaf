/*
 * Checks the error codes and builds results that carry an error code. The static constructor
 * checks, once and before any helper is used, that every literal public static field of
 * CodeErreurCenter holds a distinct, non-empty string. The extension methods then wrap existing
 * results, or plain values, into RetourAvecCodeErreur objects, carrying over the success flag,
 * code, messages, exception flag and call stack.
 */
#region using

using System.Reflection;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.Attribut;

#endregion

namespace VelmeRex.BI.Classe;

public static class CodeErreurHelper
{
    #region Constructeurs

    /// <summary>
    /// Any exception thrown here surfaces as a TypeInitializationException, and every later call to
    /// any method of this helper fails for the rest of the process.
    /// </summary>
    static CodeErreurHelper()
    {
        List<string> listeDeCodeTemp = [];

        // Public together with Static matches the constants declared on the class.
        foreach (var champ in typeof(CodeErreurCenter).GetFields(BindingFlags.Public | BindingFlags.Static).Where(x => x.IsLiteral))
        {
            // A literal of another type, such as an int constant, is rejected here just like null
            // or an empty string.
            if (champ.GetRawConstantValue() is not string code || string.IsNullOrEmpty(code))
            {
                throw new InterneException("Un code erreur est null pour " + champ.Name);
            }

            // The default string comparison is ordinal and case-sensitive, so "E01" and "e01" both
            // pass, while a second "E01" throws and names the field declared later.
            if (listeDeCodeTemp.Contains(code))
            {
                throw new InterneException("Un code erreur existe en double dans les codes des erreur " + champ.Name);
            }

            listeDeCodeTemp.Add(code);
        }
    }

    #endregion

    #region Méthodes statiques

    public static RetourAvecCodeErreur<T> ToRetour<T>(this IRetourAvecCodeErreur element) =>
        new(element, element.CodeErreur);

    public static RetourAvecCodeErreur<T> ToRetour<T>(this IRetourAvecErreur element, string codeErreur) =>
        new(element, codeErreur);

    public static RetourAvecCodeErreur ToRetourAvecCodeErreur(this IRetourAvecErreur element, string codeErreur) =>
        new(element, codeErreur);

    public static RetourAvecCodeErreur<T> Create<T>(T retour) =>
        new(retour);

    /// <summary>
    /// The success flag is always false here, yet the code, message and detail may all be left
    /// null.
    /// </summary>
    public static RetourAvecCodeErreur<T> CreateAvecErreur<T>(T retour, string? codeErreur = null,
        string? messageErreur = null, string? detailErreur = null) =>
        new(retour, false, codeErreur, messageErreur, detailErreur);

    public static RetourAvecCodeErreur ToRetourAvecCodeErreur(this IRetourAvecCodeErreur element) =>
        new(element.IsOperationReussie, element.CodeErreur, element.MessageErreur, element.DetailErreur,
            element.IsException, element.PileAppel);

    /// <summary>
    /// The selector is called even when the operation failed, so it must cope with a default
    /// Retour. Only the payload changes, and every status and error field is copied as is.
    /// </summary>
    public static RetourAvecCodeErreur<U> Select<T, U>(this RetourAvecCodeErreur<T> retour, Func<T, U> select) =>
        new(select(retour.Retour), retour.IsOperationReussie, retour.CodeErreur, retour.MessageErreur,
            retour.DetailErreur, retour.IsException, retour.PileAppel);

    /// <summary>
    /// On failure the out value is default, which is null for reference types, and the return value
    /// mirrors IsOperationReussie.
    /// </summary>
    public static bool TryGetRetour<T>(this IRetourAvecCodeErreur<T> retourAvecCodeErreur, out T? retour)
    {
        retour = retourAvecCodeErreur.IsOperationReussie ? retourAvecCodeErreur.Retour : default;

        return retourAvecCodeErreur.IsOperationReussie;
    }



    #endregion
}
