using System.Collections.Generic;
using System.Linq;
using System.Text;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.Moteur
{
    /// <summary>
    /// Écriture SQL d'une préparation (la partie principale de MoteurSQL, appelée par
    /// GenerateurListeEnregistrementKernel.GenererRequeteSQL, 042, 047) : le SELECT des colonnes des champs
    /// sources, dans l'ordre des champs du select, depuis les tables de la préparation et leurs jointures. Les filtres où
    /// et having et les formules calculées par le noyau le sont en mémoire par le générateur d'enregistrements. Un champ
    /// calculé en SQL et un filtre où dont tous les filtres actifs sont calculés en SQL sont écrits par InterpreteurSQL ;
    /// un filtre having ou un filtre où mêlé calculés en SQL, et une jointure sur formule, sont refusés.
    /// </summary>
    public sealed partial class MoteurSQL : ITableAliasProvider
    {
        private readonly IReadOnlyPreparationMoteurSQL _preparation;
        private readonly IReadOnlyConnexion _executionBDDInfoSource;
        private readonly IReadOnlyBaseDeDonnee _baseDeDonnee;
        private readonly IFiltreGroupeExecution? _filtreWhere;
        private readonly IFiltreGroupeExecution? _filtreHaving;
        private readonly EnumTypeExecution _execution;
        private readonly Dictionary<Table, string> _tablesAliasSQL = new();

        IReadOnlyDictionary<Table, string> ITableAliasProvider.TablesAliasSQL => _tablesAliasSQL;

        public MoteurSQL(IReadOnlyPreparationMoteurSQL preparation, IReadOnlyConnexion connexion, IReadOnlyBaseDeDonnee baseDeDonnee, IFiltreGroupeExecution? filtreWhere, IFiltreGroupeExecution? filtreHaving, EnumTypeExecution execution)
        {
            _preparation = preparation;
            _executionBDDInfoSource = connexion;
            _baseDeDonnee = baseDeDonnee;
            _filtreWhere = filtreWhere;
            _filtreHaving = filtreHaving;
            _execution = execution;
            // Une table paraît une fois (la préparation peut l'avoir ajoutée plusieurs fois) : T1, T2, ...
            foreach (Table table in preparation.Tables.Distinct())
            {
                _tablesAliasSQL[table] = "T" + (_tablesAliasSQL.Count + 1);
            }
        }

        /// <summary>
        /// La requête de la préparation.
        /// </summary>
        /// <param name="isDistinct">Supprime les lignes en double.</param>
        /// <param name="isOrdonnerClePrimaire">Ordonne par les colonnes clés primaires du select.</param>
        /// <param name="isRequeteSource">Requête sur la source ; les noms de colonne sont dans les deux cas ceux que GetNomSourceSQL donne pour l'exécution, le drapeau n'est pas lu autrement.</param>
        public RetourAvecErreur<string> GenererSQL(bool isDistinct, bool isOrdonnerClePrimaire, bool isRequeteSource)
        {
            // Un filtre que le noyau a choisi de calculer en SQL ne l'est pas en mémoire sur les champs lus : la clause where
            // l'écrit quand tous les filtres où actifs le sont, les autres cas sont refusés.
            List<IFiltreExecution> filtresWhere = _filtreWhere?.Enumerer().OfType<IFiltreExecution>().Where(x => x.IsActifEtNotAll).ToList() ?? new();
            bool isWhereSQL = filtresWhere.Count > 0 && filtresWhere.All(x => x.Calcul == EnumCalcul.SQL);
            IFiltreExecution? filtreSQL = (isWhereSQL ? new[] { _filtreHaving } : new[] { _filtreWhere, _filtreHaving }).Where(x => x != null).SelectMany(x => x!.Enumerer().OfType<IFiltreExecution>())
                .FirstOrDefault(x => x.IsActifEtNotAll && x.Calcul == EnumCalcul.SQL);
            if (filtreSQL != null)
            {
                return new RetourAvecErreur<string>(Traduction.rs_ErreurLorsGenerationRequeteSQL, string.Format(Traduction.rs_FormuleIncompatibleSQL, filtreSQL.GetLibelle1()));
            }

            var colonnes = new List<string>();
            var clesPrimaires = new List<string>();
            foreach (ChampMoteurSQL champ in _preparation.ChampDansSelect)
            {
                RetourAvecErreur<string> colonne = GetColonneSQL(champ.ChampSource, champ.ChampSource);
                if (!colonne.IsOperationReussie)
                {
                    return colonne;
                }

                colonnes.Add(_preparation.IsMasquerValeurBlob && champ.ChampSource.IsBlob ? "NULL" : colonne.Retour);
                if (champ.ChampSource.IsClePrimaire)
                {
                    clesPrimaires.Add(colonne.Retour);
                }
            }

            RetourAvecErreur<string> from = GenererFROM();
            if (!from.IsOperationReussie)
            {
                return from;
            }

            var sql = new StringBuilder("SELECT ");
            if (isDistinct)
            {
                sql.Append("DISTINCT ");
            }

            sql.Append(string.Join(", ", colonnes));
            sql.Append(" FROM ").Append(from.Retour);
            string where = isWhereSQL ? InterpreteurSQL.GetFiltreSql(_filtreWhere, _executionBDDInfoSource, _baseDeDonnee, 0, _execution, this).Trim() : string.Empty;
            if (where.Length > 0)
            {
                sql.Append(" WHERE ").Append(where);
            }

            if (isOrdonnerClePrimaire && clesPrimaires.Count > 0)
            {
                sql.Append(" ORDER BY ").Append(string.Join(", ", clesPrimaires));
            }

            return RetourAvecErreurHelper.Create(sql.ToString());
        }

        /// <summary>
        /// La colonne d'un champ : celle de sa table, celle de son champ source, celle du champ que sa formule nomme seul,
        /// ou sa formule calculée en SQL traduite par InterpreteurSQL.
        /// </summary>
        private RetourAvecErreur<string> GetColonneSQL(IChampSQL champ, IChampSQL champSelect)
        {
            Table? table = champ.Owner as Table ?? _tablesAliasSQL.Keys.FirstOrDefault(x => x.Champs.Contains(champ as ChampBase));
            if (table != null && _tablesAliasSQL.TryGetValue(table, out string? alias))
            {
                return RetourAvecErreurHelper.Create(alias + "." + champ.GetNomSourceSQL(_execution).FormaterAvecDelimiteurs(_executionBDDInfoSource.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampG], _executionBDDInfoSource.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampD]));
            }

            switch (champ)
            {
                case Champ { ChampSource: not null } champAvecSource when champ.Calcul != EnumCalcul.SQL:
                    return GetColonneSQL(champAvecSource.ChampSource, champSelect);
                case { FormuleTelbeZa: FormuleChamp formuleChamp } when formuleChamp.Champ != null && formuleChamp.Champ != champ:
                    return GetColonneSQL(formuleChamp.Champ, champSelect);
            }

            if (champ.Calcul == EnumCalcul.SQL)
            {
                return InterpreteurSQL.GetChampSql(champ, EnumAgregation.Aucune, _executionBDDInfoSource, _baseDeDonnee, false, _execution, this);
            }

            return new RetourAvecErreur<string>(Traduction.rs_ErreurLorsGenerationRequeteSQL, string.Format(Traduction.rs_FormuleIncompatibleSQL, champSelect.Nom));
        }

        /// <summary>
        /// La première table, puis chaque table jointe à une table déjà écrite (INNER, LEFT, RIGHT ou FULL OUTER JOIN
        /// selon le type de la jointure, vu depuis la table écrite) ; une jointure entre deux tables déjà écrites ajoute
        /// sa condition à celle de la dernière, une table sans jointure est croisée.
        /// </summary>
        private RetourAvecErreur<string> GenererFROM()
        {
            var restantes = _tablesAliasSQL.Keys.ToList();
            var jointures = _preparation.Jointures.Where(x => x.Champ1?.Owner is Table t1 && _tablesAliasSQL.ContainsKey(t1) && x.Champ2?.Owner is Table t2 && _tablesAliasSQL.ContainsKey(t2)).ToList();
            var ecrites = new List<Table>();
            var from = new StringBuilder();
            while (restantes.Count > 0)
            {
                Jointure? jointure = jointures.FirstOrDefault(x => ecrites.Contains((Table)x.Champ1.Owner) != ecrites.Contains((Table)x.Champ2.Owner));
                if (jointure == null)
                {
                    if (ecrites.Count > 0)
                    {
                        from.Append(", ");
                    }

                    Ecrire(restantes[0], from, ecrites, restantes);
                    continue;
                }

                bool isTable1Ecrite = ecrites.Contains((Table)jointure.Champ1.Owner);
                EnumJointure type = jointure.Type;
                // Droite garde les lignes de la table écrite (Champ1), Gauche celles de la table jointe.
                if (!isTable1Ecrite && type != EnumJointure.Simple && type != EnumJointure.Totale)
                {
                    type = type == EnumJointure.Droite ? EnumJointure.Gauche : EnumJointure.Droite;
                }

                from.Append(type switch
                {
                    EnumJointure.Droite => " LEFT OUTER JOIN ",
                    EnumJointure.Gauche => " RIGHT OUTER JOIN ",
                    EnumJointure.Totale => " FULL OUTER JOIN ",
                    _ => " INNER JOIN "
                });
                Ecrire((Table)(isTable1Ecrite ? jointure.Champ2 : jointure.Champ1).Owner, from, ecrites, restantes);
                from.Append(" ON ");
                bool isPremiere = true;
                foreach (Jointure condition in jointures.Where(x => ecrites.Contains((Table)x.Champ1.Owner) && ecrites.Contains((Table)x.Champ2.Owner)).ToList())
                {
                    RetourAvecErreur<string> texte = GenererCondition(condition);
                    if (!texte.IsOperationReussie)
                    {
                        return texte;
                    }

                    from.Append(isPremiere ? string.Empty : " AND ").Append(texte.Retour);
                    isPremiere = false;
                    jointures.Remove(condition);
                }
            }

            return RetourAvecErreurHelper.Create(from.ToString());
        }

        private void Ecrire(Table table, StringBuilder from, List<Table> ecrites, List<Table> restantes)
        {
            from.Append(_executionBDDInfoSource.FormaterNomTableAvecVariables(table.NomSQL, _baseDeDonnee)).Append(' ').Append(_tablesAliasSQL[table]);
            ecrites.Add(table);
            restantes.Remove(table);
        }

        /// <summary>
        /// Colonne, opérateur de comparaison, colonne ; une jointure sur formule personnalisée, avec un autre opérateur ou
        /// avec filtres supplémentaires actifs demanderait leur traduction en SQL.
        /// </summary>
        private RetourAvecErreur<string> GenererCondition(Jointure jointure)
        {
            if (jointure.IsFormule1Perso || jointure.IsFormule2Perso || !jointure.Operateur.IsIn(EnumOperateur.EgalA, EnumOperateur.SuperieurStrictA, EnumOperateur.InferieurStrictA, EnumOperateur.SuperieurEgalA, EnumOperateur.InferieurEgalA, EnumOperateur.DifferentDe) || jointure.FiltresSupp.Enumerer().OfType<Filtre>().HasActif() || !jointure.IsFiltreJointureGeree)
            {
                return new RetourAvecErreur<string>(Traduction.rs_ErreurLorsGenerationRequeteSQL, string.Format(Traduction.rs_FormuleIncompatibleSQL, jointure.Champ1.Nom + " / " + jointure.Champ2.Nom));
            }

            RetourAvecErreur<string> colonne1 = GetColonneSQL(jointure.Champ1, jointure.Champ1);
            RetourAvecErreur<string> colonne2 = GetColonneSQL(jointure.Champ2, jointure.Champ2);
            return !colonne1.IsOperationReussie ? colonne1 : !colonne2.IsOperationReussie ? colonne2 : RetourAvecErreurHelper.Create(colonne1.Retour + " " + jointure.Operateur.GetLibelle(true, true) + " " + colonne2.Retour);
        }
    }
}
