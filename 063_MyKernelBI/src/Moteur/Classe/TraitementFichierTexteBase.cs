/*
 * Turns the table read from a text file into a lazy stream of records, one per data line, each
 * laid out to match the destination fields. `InterneGetEnregistrements` first maps every
 * destination field to a source column name and a type. It then walks the lines returned by the
 * subclass's `IDonneesTable`, turning each found value into its field type. When the file has no
 * header line, column names are matched against the cell text itself and values are trimmed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyTranslation.FW;

namespace MyKernel.BI.Moteur.Classe
{
    public abstract partial class TraitementFichierTexteBase : TraitementFichierBase
    {
        #region méthodes

        protected TraitementFichierTexteBase(StructureFichierBase structure, IExecutionFichier executionFichier) : base(structure,executionFichier)
        {
        }

        /// <summary>
        /// Each concrete text format supplies its own table of lines here.
        /// </summary>
        protected abstract RetourAvecErreur<IDonneesTable> GetTableDonnee(bool isVerifierHomogeneiteFichiersConsolided, int nbLigneMax = -1);

        private static List<Tuple<string, EnumChamp>> GetChampsSourceDepuisDestination(IEnumerable<Champ> champsDestination)
        {
            // One entry is added per destination field, in the same order, so the values of each
            // record line up with `champsDestination`.
            List<Tuple<string, EnumChamp>> listeNomChampSourceDestinaton = new List<Tuple<string, EnumChamp>>();
            foreach (Champ champ in champsDestination)
            {
                string nomchamp;
                // A field computed from its formula (the count, a formula field) has no column: it stays null here.
                if (champ.ChampSource == null && champ.Calcul == EnumCalcul.Interne)
                {
                    nomchamp = null;
                }
                else if (champ.ChampSource != null)
                {
                    nomchamp = champ.ChampSource.Nom;
                }
                else
                {
                    nomchamp = champ.Nom;
                }

                listeNomChampSourceDestinaton.Add(Tuple.Create(nomchamp, champ.Type));
            }
            return listeNomChampSourceDestinaton;
        }


        protected IEnumerable<RetourAvecListErreur<Enregistrement>> InterneGetEnregistrements(IDonneesTable donnee, Func<EnumEtatExecution> etatExecution, IReadOnlyList<Champ> champsDestination)
        {
            List<Tuple<string, EnumChamp>> champsSource = GetChampsSourceDepuisDestination(champsDestination);

            // With no header line, field names are looked for inside the lines themselves, which
            // is why the flag is the inverse of `IsLigneEntete`.
            foreach (RetourAvecListErreur<Enregistrement> enregistrement in GetEnregistrements(donnee, champsSource, !this.Structure.IsLigneEntete))
            {
                yield return enregistrement;
            }
        }


        private static IEnumerable<RetourAvecListErreur<Enregistrement>> GetEnregistrements(IDonneesTable donnee, IReadOnlyList<Tuple<string, EnumChamp>> champsSource, bool isChampDansLeTableau)
        {
            int indexligne = 0;
              foreach(IReadOnlyList<string>? record in donnee.GetLigneValeurDonnee())
              {
                indexligne++;
                // A null line ends the stream even if later lines exist.
                if (record == null)
                {
                    yield break; // finished
                }
                // With a header, every read field counts as found. Otherwise a field is found when some
                // trimmed value ends with its source name, e.g. "Total Montant" for Montant.
                List<bool> boolvaleurs = champsSource.Select(c => c.Item1 != null && (!isChampDansLeTableau || record.Any(v => v.Trim().EndsWith(c.Item1)))).ToList();

                // With no header, a line where no source name appears in any value is skipped as
                // not holding the wanted fields.
                if (isChampDansLeTableau && !boolvaleurs.Any(v => v))
                {
                    continue;
                }


                // With a header and no fields, the first non-null line ends the stream. Without a
                // header, every line was already skipped just above.
                if (!champsSource.Any())
                {
                    yield break;
                }

                bool isCheVide = false;
                for (int i = 0; i < boolvaleurs.Count; i++)
                {
                    if (boolvaleurs[i])
                    {
                        // A found field whose trimmed value is empty marks the line as blank.
                        string val = donnee.GetValeur(record, champsSource[i].Item1).Trim();
                        if (string.IsNullOrEmpty(val))
                        {
                            isCheVide = true;
                        }
                    }
                }
                if (isCheVide)
                {
                    // The blank line is not emitted, and it stops the whole stream, so no later
                    // lines are read.
                    break;
                }

                // Fields not found on the line get null, so every record has one value per
                // destination field.
                var result = new RetourAvecListErreur<Enregistrement>(new Enregistrement(champsSource.Select((champ, i) => GetValeur(donnee, record, champ, boolvaleurs[i], isChampDansLeTableau)).ToArray()));
                yield return result;
            }
        }

        private static object? GetValeur(IDonneesTable donnee, IReadOnlyList<string> record, Tuple<string, EnumChamp> champ, bool isChampTrouve, bool isTrim)
        {
            if (!isChampTrouve)
            {
                return null;
            }

            string valeurChamp = donnee.GetValeur(record, champ.Item1);
            // Values are trimmed only in the no-header case. With a header, surrounding spaces are
            // passed on to the type conversion.
            if (isTrim)
            {
                valeurChamp = valeurChamp.Trim();
            }

            // The raw string is converted according to the field type stored in the tuple's second
            // item.
            return ChampTypeHelper.StringToType(champ.Item2, valeurChamp);
        }

        #endregion
    }
}
