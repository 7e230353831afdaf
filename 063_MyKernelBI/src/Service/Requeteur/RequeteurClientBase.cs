using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace MyKernel.BI.Service.Requeteur
{
    /// <summary>
    /// Dispose only closes the connection through FermerConnexion; derived clients own the
    /// connection lifetime.
    /// </summary>
    public abstract class RequeteurClientBase : IDisposable
    {
        public abstract RetourAvecErreur InitialiserRequete(MyKernel.BI.Service.Requeteur.Interface.IParametreRequeteur parametre);
        public abstract RetourAvecErreur InitialiserRequetePourConfiguration(MyKernel.BI.Service.Requeteur.Interface.IParametreRequeteur parametre);
        public abstract RetourAvecErreur<List<List<object>>> GetTableauDonneePrecharged();
        public abstract IEnumerable<RetourAvecListErreur<Enregistrement>> EnumererEnregistrement();
        public abstract RetourAvecErreur<int> NombreLignesZoom();
        internal abstract RetourAvecErreur<List<string>> Colonnes();
        protected abstract void FermerConnexion();
        public abstract RetourAvecErreur<bool> IsFichierSourceIdentique();
        public abstract Task<IRetourAvecErreur> TesterConnexion();

        public void Dispose()
        {
            FermerConnexion();
        }

        /// <summary>
        /// Crée les champs se trouvant dans la source du modele
        /// </summary>
        protected virtual RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable)
        {
            throw new NotImplementedException();
        }

        private RetourAvecErreur<List<Champ>> GetChampsSourceTableFichier(Table table)
        {
            // The table is saved as a plain copy and handed to the derived client, which returns
            // it with fields matching the source.
            RetourAvecErreur<GroupePersistantBinaire> oRetAvecErreur = CreerChampsSource(table.Enregistrer(EnumEnregistrerArgs.CopieNormale));
            if (!oRetAvecErreur.IsOperationReussie)
            {
                return new RetourAvecErreur<List<Champ>>(oRetAvecErreur);
            }
            // The field group is removed from the returned dictionary; a missing group yields an
            // empty list, not an error.
            var gChampSrc = oRetAvecErreur.Retour.ToGroupePersistantDico().GetGroupeListAndRemove(nameof(Table.Champs));
            var oRet = new List<Champ>();
            if (gChampSrc is not null)
            {
                foreach (GroupePersistantDico g in gChampSrc.OfType<GroupePersistantDico>())
                {
                    // Groups that do not produce a Champ are skipped silently.
                    var champ = ChampBase.CreerChamp(g, table, false) as Champ;
                    if (champ is null)
                        continue;
                    champ.Charger(g, EnumEnregistrerArgs.CopieNormale);
                    oRet.Add(champ);
                }
            }
            return RetourAvecErreurHelper.Create(oRet);
        }

#if CHAMPS_SOURCE_PAR_POSITION
        /// <summary>
        /// Aligns the table's fields with the source: fix name casing, drop fields without a match,
        /// add new source fields, then reorder by position. Matching is by exact name with a header
        /// row, otherwise by position.
        /// </summary>
        public IRetourAvecErreur MettreAJourChampsSource(Table table, Func<bool> isSupprimerChamp, Func<bool> isAjouterChamp, Func<bool> isModifierNomPourCasse, bool isEntete)
        {
            var retAvecErreurChampSrc = GetChampsSourceTableFichier(table);
            if (!retAvecErreurChampSrc.IsOperationReussie)
            {
                return retAvecErreurChampSrc;
            }

            var champsSrc = retAvecErreurChampSrc.Retour;

            Func<IEnumerable<ChampBase>, ChampBase, bool> hasCorrespondance;
            if (isEntete)
            {
                hasCorrespondance = (liste, c) => liste.IsByNomMemeCasse(c.Nom);
            }
            else
            {
                hasCorrespondance = (liste, c) => liste.IsByPosition(c.Position);
            }

            bool? isSupprimerChampParClient = null;
            bool? isAjouterChampParClient = null;

            // On renome les champs en fonction du type source et des champs déjà dans la table
            if (isEntete)
            {
                foreach (var champSrc in champsSrc)
                {
                    // Name lookup here can ignore case, so a field differing only in casing is
                    // renamed to the source spelling when the callback agrees; the callback runs
                    // for each such field.
                    var champMetier = table.Champs.GetByNomOrDefault(champSrc.Nom) as Champ;
                    if (champMetier is not null && isModifierNomPourCasse.Invoke())
                    {
                        champMetier.Nom = champSrc.Nom;
                        champMetier.NomSQL = champMetier.Nom;
                    }
                }
            }

            // On supprime les champs qui n'ont plus de correspondance
            foreach (var champModele in table.Champs.ToList())
            {
                if (hasCorrespondance(champsSrc, champModele))
                    continue;

                // The delete callback is asked at most once; its answer applies to every unmatched
                // field.
                isSupprimerChampParClient ??= isSupprimerChamp.Invoke();
                if (isSupprimerChampParClient == true)
                {
                    table.RetirerChampBase(champModele);
                }
            }

            // On ajoute les champs qui n'ont aucune correspondance
            foreach (var champSrc in champsSrc)
            {
                if (hasCorrespondance(table.Champs, champSrc))
                    continue;

                if (isAjouterChampParClient is null)
                {
                    // If no field was unmatched and the table is empty (first load), fields are
                    // added without asking; otherwise the add callback is asked once for all.
                    if (!isSupprimerChampParClient.HasValue && table.Champs.Count == 0)
                        isAjouterChampParClient = true;
                    else
                        isAjouterChampParClient = isAjouterChamp.Invoke();
                }
                if (isAjouterChampParClient == true)
                {
                    table.AjouterChampBase(champSrc);
                }
            }

            // On va trier la liste pour l'ordonner par rapport à la position
            IEqualityComparer<ChampBase> egaliteComparer = isEntete ? ComparerCache.NomKeyComparer : ComparerCache.IdentifiableKeyComparer;
            // Fields judged equal by the comparer return 0 so they keep their relative place;
            // others sort by source position.
            table.Champs.Sort((x, y) => egaliteComparer.Equals(x, y) ? 0 : x.Position.CompareTo(y.Position));

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Creates destination fields for source fields not yet used, unless destinations already
        /// exist and creation is not forced. Without sample data, the preloaded table is fetched.
        /// </summary>
        public void CreerChampDestinationFromSourceAvecRecalculeDuType(bool isForcerCreation, Modele modele,
            IReadOnlyCollection<List<object>>? donnees, EnumLangue langueParDefaut)
        {
            if (isForcerCreation == false && modele.ChampDestinations.Any())
                return;
            if (donnees is null)
                donnees = GetTableauDonneePrecharged().Retour ?? new List<List<object>>();


            var listeCorrespondance = new List<ChampBase>();

            // Collects source fields already referenced by a simple formula of a destination, so
            // they get no second destination field.
            foreach (
                var champDest in modele.ChampDestinations.EnumererArbreChamp().OfType<Champ>())
            {
                Champ? champSrc = champDest.GetChampSourceFormuleSimple(modele);
                if (champSrc is not null)
                {
                    listeCorrespondance.Add(champSrc);
                }
            }

            // ToList takes a snapshot, as AjouterChampBase changes the model while looping.
            foreach (var champSrc in modele.ChampsSource.EnumererArbreChamp().OfType<Champ>().ToList())
            {
                if (listeCorrespondance.GetByIdentifiant(champSrc.Identifiant) is null)
                {
                    modele.AjouterChampBase(GenererChampDestination(champSrc, modele, donnees, langueParDefaut));
                }
            }
        }

#endif

        public static Champ GenererChampDestination(Champ champ, Modele modele,
            IEnumerable<IEnumerable<object>> tableauDonnee, EnumLangue langueParDefaut)
        {
            var lstNomChampDest = modele.EnumererChampDest<Champ>().Select(c => c.Nom).ToList();
            // The SQL name is made from the source name while avoiding existing destination names.
            var nomSql = GenerateurNomSQL.GenererNomSQL(champ.NomSQL, lstNomChampDest, -1);
            Champ chp = new Champ(GenerateurIdentifiant.GenererIdentifiant<IChampBase>(modele, false, null), nomSql, champ.Nom, null, modele)
            {
                Type = GetTypeChamp(champ, tableauDonnee, modele),
                Qualification = champ.Qualification,
                Calcul = EnumCalcul.Interne
            };

            chp.Masque = FabriqueMasqueAffichage.ParDefaut(chp.Type);
            // Same type reuses the source field as it is; a guessed type needs a conversion
            // formula in the default language.
            if (chp.Type == champ.Type)
            {
                chp.TexteFormule.SetTexte(InterpreteurChampHelper.InterpreterChamp(champ), langueParDefaut, modele);
            }
            else
            {
                chp.TexteFormule.SetTexte(champ.ConvertirVersLeType(chp.Type, langueParDefaut), langueParDefaut, modele);
            }
            return chp;
        }

        /// <summary>
        /// Guesses a type only for untyped fields. The first non-empty cell sets the type; later
        /// cells can only widen it, e.g. "12" gives Entier, then "3.5" turns it into Decimal, then
        /// "abc" into Texte, which stays. No data or empty cells leave Texte.
        /// </summary>
        private static EnumChamp GetTypeChamp(Champ champ, IEnumerable<IEnumerable<object>> tableauDonnee, Modele modele)
        {
            if (champ.Type is not EnumChamp.Vide)
            {
                return champ.Type;
            }

            var streamColonne = GetColonnes(champ, tableauDonnee, modele);
            EnumChamp typeR = EnumChamp.Texte;
            bool isRecherche = true;

            if (streamColonne is null)
                return typeR;

            foreach (var item in streamColonne.Where(x => x is not null))
            {
                var s = item.ToString()?.Trim();
                if (string.IsNullOrEmpty(s))
                    continue;

                // Si le type est de type numéric (entier, etc). On vérifie, quelque cellule, sil elle peut correspondre au type entier
                if (isRecherche || typeR.IsNumerique())
                {
                    // Parsing uses the current culture, so the decimal separator accepted depends
                    // on it.
                    if (double.TryParse(s, out _))
                    {
                        if ((isRecherche || typeR == EnumChamp.Entier) && int.TryParse(s, out _))
                        {
                            typeR = EnumChamp.Entier;
                        }
                        else
                        {
                            typeR = EnumChamp.Decimal;
                        }
                    }
                    else
                    {
                        typeR = EnumChamp.Texte;
                    }
                }

                // Si le type est 'null', ou si le type est resté de type entier. On le test pour voir si il peut correspondre au type date.
                if (isRecherche && !typeR.IsNumerique() || typeR.IsIn(EnumChamp.Date, EnumChamp.DateHeure, EnumChamp.Heure))
                {
                    if ((isRecherche || typeR == EnumChamp.Heure) && TimeSpan.TryParse(s, out var _))
                    {
                        typeR = EnumChamp.Heure;
                    }
                    else if (DateTime.TryParse(s, out var dtResult))
                    {
                        // A date with midnight time stays Date only while every cell so far had no
                        // time part; one timed value makes it DateHeure.
                        if ((isRecherche || typeR == EnumChamp.Date) && dtResult.TimeOfDay == TimeSpan.Zero)
                        {
                            typeR = EnumChamp.Date;
                        }
                        else
                        {
                            typeR = EnumChamp.DateHeure;
                        }
                    }
                    else
                    {
                        typeR = EnumChamp.Texte;
                    }
                }
                isRecherche = false;
            }
            return typeR;
        }

        /// <summary>
        /// Returns the column of this field from the sample rows, skipping the header row when the
        /// structure has one; returns null only for a null field.
        /// </summary>
        private static IEnumerable<object>? GetColonnes(Champ champ, IEnumerable<IEnumerable<object>> tableauDonnee, Modele modele)
        {
            if (champ is not null)
            {
                // When the field is not found by reference, falls back to SQL name; if still
                // absent the call throws.
                int index = EnumerableHelper.MyIndexOf<ChampBase>(modele.ChampsSource, champ);
                if (index < 0)
                {
                    index = modele.ChampsSource.ToList().FindIndex(c => c is Champ source && source.NomSQL == champ.NomSQL);
                    if (index < 0)
                        throw new InterneException($"Le champ '{champ.Nom}' n'est pas dans la liste des colonnes");
                }
                int indexSkip = 0;
                if (modele is ModeleFichier modeleFichier)
                {
                    if (modeleFichier.Configuration.TypeStructure == EnumStructure.Excel)
                    {
                        var confF = modeleFichier.Configuration;
                        var structureExcel = (StructureExcel)confF.StructureFichier;
                        // The spreadsheet header is skipped only in listing mode with a header.
                        indexSkip = structureExcel.IsEntete && structureExcel.IsModeListing ? 1 : 0;
                    }
                    else if (modeleFichier.Configuration.TypeStructure == EnumStructure.Texte)
                    {
                        indexSkip = modeleFichier.Configuration.StructureFichier is StructureTexte { IsEntete: true } ? 1 : 0;
                    }
                    else if (modeleFichier.Configuration.TypeStructure == EnumStructure.XmlJson)
                    {
                        // For XML/JSON the first row is always skipped.
                        indexSkip = 1;
                    }
                }
                // Rows shorter than the index give null for this column, which the type guess
                // ignores.
                return tableauDonnee.Select(l => l.ElementAtOrDefault(index)).Skip(indexSkip).ToList();
            }
            return null;
        }
    }
}
