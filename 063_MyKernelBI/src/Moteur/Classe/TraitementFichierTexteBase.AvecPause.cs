/*
 * Turns lines already split into string values into Enregistrement records and hands them out one
 * at a time, checking the execution state between records. The public TraitementResult builds the
 * field correspondence from the given Champ list and passes it, with the structure's default
 * value, to the private overload. It then reads a state callback before releasing each record:
 * Annuler ends the sequence and Pause holds it. The private overload maps each successful line to
 * the correspondence list by position and turns each failed line into an error result.
 */
using MyException.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;

namespace MyKernel.BI.Moteur.Classe;

/// <summary>
/// Classe de traitement de fichier texte
/// </summary>
public abstract partial class TraitementFichierTexteBase : TraitementFichierBase
{
    #region Methode

    protected IEnumerable<RetourAvecListErreur<Enregistrement>?> TraitementResult(IEnumerable<Champ> loChamp,
        IEnumerable<RetourAvecErreur<IReadOnlyList<string>>?>? loRetourParFichier,
        Func<EnumEtatExecution> loGetEtatExecution)
    {
        var loListeCorrespondance = GetCorrespondanceListe(loChamp.ToList());
        var lsEnregistrement = TraitementResult(loRetourParFichier, loListeCorrespondance, Structure.GetDefaultValue());
        using var enumerator = lsEnregistrement.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var loRetour = enumerator.Current;
            // The state is read only after the inner sequence has produced the current record, so
            // on Annuler that record is dropped and no further line is read.
            if (loGetEtatExecution() == EnumEtatExecution.Annuler)
            {
                yield break;
            }

            // Blocks the consuming thread in 100 ms steps while paused. Any other state ends the
            // wait, including Annuler, which then still lets this record through, because the
            // cancel check above has already passed.
            while (loGetEtatExecution() == EnumEtatExecution.Pause)
            {
                Thread.Sleep(100);
            }

            yield return loRetour;
        }
    }

    /// <summary>
    /// Traitement du résultat du parcours du fichier à partir d'une correspondance de liste
    /// </summary>
    private IEnumerable<RetourAvecListErreur<Enregistrement>?> TraitementResult(
        IEnumerable<RetourAvecErreur<IReadOnlyList<string>>?>? loRetourParFichier,
        IReadOnlyList<Tuple<string, EnumChamp>> fCorrespondanceListe, params object?[] loVariablesEntree)
    {
        var laFiltreListe = new List<bool>();
        foreach (var itemCorrespondanceListe in fCorrespondanceListe)
        {
            laFiltreListe.Add(Colonnes.Contains(itemCorrespondanceListe.Item1, StringComparer.OrdinalIgnoreCase));
        }

        // The source is dereferenced with the null-forgiving operator, so a null source throws as
        // soon as enumeration starts.
        foreach (var itemRetourParLigne in loRetourParFichier!)
        {
            // A failed line is not mapped; its error is passed on as a record result without a
            // value.
            if (!itemRetourParLigne!.IsOperationReussie)
            {
                yield return new RetourAvecListErreur<Enregistrement>(
                    itemRetourParLigne.ToRetourAvecErreur());

                continue;
            }

            // Values are taken by position: entry i of the correspondence reads value i of the
            // line, and Null-typed entries give null. For example, entries (A, non-Null), (B,
            // Null), (C, non-Null) with values [x, y, z] give [x, null, z].
            var lsValeur = fCorrespondanceListe.Select((t, tIndex) => t.Item2 == EnumChamp.Null
                    ? null
                    : itemRetourParLigne.Retour![tIndex])
                .Cast<object?>();
            var loRetour = new RetourAvecListErreur<Enregistrement>(
                new Enregistrement(lsValeur));
            yield return loRetour;
        }
    }

    #endregion
}
