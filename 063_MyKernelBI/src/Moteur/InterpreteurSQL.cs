using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Struct;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.Moteur
{
  /// <summary>
  /// Static interpreter for SQL requests and dynamic lists.
  /// </summary>
  public static class InterpreteurSQL
  {
    /// <summary>
    /// Escape caracter as a string.
    /// </summary>
    public const string ECHAPPEMENT = "    ";

    #region Champ
    /// <summary>
    /// Convert a "IChampSQL" to a SQL field.
    /// </summary>
    /// <param name="champ">IChampSQL</param>
    /// <param name="agregation">Aggregate function.</param>
    /// <param name="connexion">Syntaxic provider.</param>
    /// <param name="baseDeDonnee">Data source provider.</param>
    /// <param name="isSansAlias">Remove field alias.</param>
    /// <param name="execution">Execution type.</param>
    /// <param name="aliasProvider">Formule culture.</param>
    internal static RetourAvecErreur<string> GetChampSql(IChampSQL champ, EnumAgregation agregation, IReadOnlyConnexion connexion, IReadOnlyBaseDeDonnee baseDeDonnee, bool isSansAlias, MyEnum.EnumTypeExecution execution, ITableAliasProvider aliasProvider)
    {
      // When the alias is to be removed, any execution type except RequeteDW returns only the
      // delimited SQL name. Aggregation and formula conversion are skipped entirely in that case.
      if (isSansAlias && execution != MyEnum.EnumTypeExecution.RequeteDW)
      {
        string ex = connexion.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampG];
        string id = connexion.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampD];
        return RetourAvecErreurHelper.Create(champ.NomSQL.FormaterAvecDelimiteurs(ex, id));
      }
      StringBuilder @as = new();
      bool @do = true;
      // If the formula already aggregates, the field must not be wrapped again. That is the case
      // when it is SQL or Interne and no select-clause field formula uses SimpleCalcul, or when
      // the formula is SQL-aggregate-only.
      if (champ.Calcul.IsIn(EnumCalcul.SQL, EnumCalcul.Interne) && champ.FormuleTelbeZa.EnumererFormulesChamp().ToList(EnumTypeClause.Select).All(static c => c.ModeCalcul != EnumModeCalcul.SimpleCalcul) || champ.FormuleTelbeZa.IsSqlAggregateOnly())
        @do = false;
      // This opens the aggregate function text. The closing parenthesis is added under the same
      // condition, so the output stays balanced.
      if (@do && agregation.IsNot(EnumAgregation.Aucune, EnumAgregation.Defaut))
        @as.Append(ChampResolver.GetOuvertureAgregation(agregation));
      if (champ.Calcul == EnumCalcul.SQL)
      {
        // The formula is converted with indent 0 and no aggregation, because the aggregation
        // wrapper is added around it by this method.
        RetourConversionFormule id = FormulaClosureCache.TraduireFormule(champ.FormuleTelbeZa, connexion, baseDeDonnee, 0, null, execution, aliasProvider, true);
        if (id.IsOperationReussie)
          @as.Append(id.Retour);
        else
          return RetourAvecErreurHelper.CreateAvecErreur<string>(null, id.MessageErreur, id.DetailErreur);
      }
      else if (champ is Champ Champ && Champ.ChampSource?.Calcul == EnumCalcul.SQL)
      {
        // A field whose source field is SQL-calculated takes the source formula rather than a
        // table column.
        RetourConversionFormule id = FormulaClosureCache.TraduireFormule(Champ.ChampSource.FormuleTelbeZa, connexion, baseDeDonnee, 0, null, execution, aliasProvider, true);
        if (id.IsOperationReussie)
          @as.Append(id.Retour);
        else
          return RetourAvecErreurHelper.CreateAvecErreur<string>(null, id.MessageErreur, id.DetailErreur);
      }
      else
        AppendChampSource(champ, connexion, baseDeDonnee, @as, execution, aliasProvider);
      // This mirrors the opening check, closing the aggregate wrapper only when one was opened.
      if (@do && agregation.IsNot(EnumAgregation.Aucune, EnumAgregation.Defaut))
        @as.Append(')');
      return RetourAvecErreurHelper.Create(@as.ToString());
    }
    #endregion

    #region Query
    /// <summary>
    /// Convert a "IFiltreExecutionBase" to a SQL where condition.
    /// </summary>
    /// <param name="filtre">IFiltreExecutionBase</param>
    /// <param name="connexion">Syntaxic provider..</param>
    /// <param name="baseDeDonnee">Data source provider.</param>
    /// <param name="indentation">Indent prefix.</param>
    /// <param name="execution">Execution type.</param>
    /// <param name="aliasProvider">Formule culture.</param>
    /// <returns>The interpreted SQL</returns>
    internal static string GetFiltreSql(IFiltreExecutionBase filtre, IReadOnlyConnexion connexion, IReadOnlyBaseDeDonnee baseDeDonnee, int indentation, MyEnum.EnumTypeExecution execution, ITableAliasProvider aliasProvider)
    {
      if (filtre is IFiltreGroupeExecution IFiltreGroupeExecution) return GetFiltreGroupeSql(IFiltreGroupeExecution, connexion, baseDeDonnee, indentation, true, execution, aliasProvider);
      // A simple filter that is inactive or set to "all" contributes an empty string.
      return ((IFiltreExecution)filtre).IsActifEtNotAll.Oui(GetFiltreSimpleSql((IFiltreExecution)filtre, connexion, baseDeDonnee, indentation, execution, aliasProvider), string.Empty);
    }

    /// <summary>
    /// Convert a "IFiltreExecution" to a SQL where condition.
    /// </summary>
    /// <param name="filtre">Filtre</param>
    /// <param name="connexion">Syntaxic provider..</param>
    /// <param name="baseDeDonnee">Data source provider.</param>
    /// <param name="indentation">Change indent.</param>
    /// <param name="execution">Execution type.</param>
    /// <param name="aliasProvider">Formule culture.</param>
    /// <returns>The interpreted SQL</returns>
    private static string GetFiltreSimpleSql(IFiltreExecution filtre, IReadOnlyConnexion connexion, IReadOnlyBaseDeDonnee baseDeDonnee, int indentation, MyEnum.EnumTypeExecution execution, ITableAliasProvider aliasProvider)
    {
      string x = string.Empty;
      if (!filtre.IsActifEtNotAll)
        return string.Empty;
      if (filtre.Calcul == EnumCalcul.SQL)
      {
        EnumAgregation? @as = null;
        if (filtre.Agregation.IsAgreged())
          @as = filtre.Agregation;
        RetourConversionFormule by = FormulaClosureCache.TraduireFormule(filtre.FormuleTelbeZa, connexion, baseDeDonnee, indentation, @as, execution, aliasProvider, true);
        if (by.IsOperationReussie)
        {
          // The indent is ECHAPPEMENT repeated indentation times, so indent 2 gives eight spaces.
          for (int @do = 0; @do < indentation; @do++)
            x += ECHAPPEMENT;
          x += by.Retour;
        }
        else
          x += by.MessageErreur;
        return x + Environment.NewLine;
      }
      return string.Empty;
    }

    /// <summary>
    /// Convert a "IFiltreExecutionBase" to a SQL where condition.
    /// </summary>
    /// <param name="groupe">Filtre groupe</param>
    /// <param name="connexion">Syntaxic provider..</param>
    /// <param name="baseDeDonnee">Data source provider.</param>
    /// <param name="indentation">Indent number.</param>
    /// <param name="isIndenter">Add indent.</param>
    /// <param name="execution">Execution type.</param>
    /// <param name="aliasProvider">Formule culture.</param>
    /// <returns>The interpreted SQL</returns>
    private static string GetFiltreGroupeSql(IFiltreGroupeExecution groupe, IReadOnlyConnexion connexion, IReadOnlyBaseDeDonnee baseDeDonnee, int indentation, bool isIndenter, MyEnum.EnumTypeExecution execution, ITableAliasProvider aliasProvider)
    {
      if (!groupe.Liste.Any(static c => c.IsActifEtFiltreValide))
        return string.Empty;
      // A group holding exactly one group child is written without extra parentheses. The child is
      // rendered in place.
      bool @is = groupe.Liste.Count == 1 && groupe.Liste.All(static c => c.IsGroupe);
      // A group holding exactly one active simple filter is written without parentheses, at indent
      // 0, after the group's own indent and NOT prefix.
      bool on = groupe.Liste.Count == 1 && groupe.Liste.All(static c => c.IsActifEtNotAll);
      string @do = string.Empty;
      for (int ex = 0; ex < indentation; ex++)
        @do += ECHAPPEMENT;
      string by = string.Empty;
      if (isIndenter)
        by = @do;
      if (groupe.IsNot)
        by += "NOT ";
      if (on)
      {
        string? id = GetFiltreSimpleSql((IFiltreExecution)groupe.Liste[0], connexion, baseDeDonnee, 0, execution, aliasProvider);
        if (string.IsNullOrEmpty(id))
          return string.Empty;
        by += id;
      }
      else if (@is)
      {
        // Passing false stops the nested group from indenting again, since the prefix already
        // holds the indent and any NOT.
        string? @if = GetFiltreGroupeSql((IFiltreGroupeExecution)groupe.Liste[0], connexion, baseDeDonnee, indentation, false, execution, aliasProvider);
        if (string.IsNullOrEmpty(@if))
          return string.Empty;
        by += @if;
      }
      else
      {
        // Children are rendered one level deeper, and empty results are dropped so no operator is
        // left dangling. If every child renders empty, the whole group yields an empty string.
        List<string> @in = groupe.Liste.Select(c => GetFiltreSql(c, connexion, baseDeDonnee, indentation + 1, execution, aliasProvider)).Where(static d => !string.IsNullOrEmpty(d)).ToList();
        if (!@in.Any())
          return string.Empty;
        by = by + '(' + Environment.NewLine.ToString();
        by += string.Join(@do + GetOperateurLogiqueSql(groupe.Operateur) + Environment.NewLine, @in);
        by = by + @do + ')' + Environment.NewLine.ToString();
      }
      return by;
    }

    /// <summary>
    /// Prefixes a single character date or time part.
    /// </summary>
    /// <param name="partie">Date or time part</param>
    /// <returns>The prefixed date or time part</returns>
    private static string PadDatePart(string partie)
    {
      // A single digit is padded with a zero. For example, 7 becomes "07", while 12
      // stays "12".
      if (partie.Length == 1)
        return "0" + partie;
      return partie;
    }
    #endregion

    #region Misc
    /// <summary>
    /// Converts a date with all fields to the "ISyntaxeSQLOwner" specific string format.
    /// </summary>
    /// <param name="syntaxe">ISyntaxeSQLOwner</param>
    /// <param name="annee">Number</param>
    /// <param name="mois">Number</param>
    /// <param name="jour">Number</param>
    internal static string FormatDateSql(ISyntaxeSQLOwner syntaxe, int annee, int mois, int jour)
    {
      // Here annee is the year, mois the month and jour the day, as passed from FormatDateValue.
      string texteAnnee = PadDatePart(annee.ToString(CultureInfo.InvariantCulture));
      string texteMois = PadDatePart(mois.ToString(CultureInfo.InvariantCulture));
      string texteJour = PadDatePart(jour.ToString(CultureInfo.InvariantCulture));
      string @as = string.Empty;
      // A format string not listed below leaves the result empty.
      switch (syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.FormatDate])
      {
        // Day, then month, then year are written here. With separator "/" and 2024, 3, 7, the
        // result is "07/03/2024".
        case "JJ/MM/AAAA":
          @as = @as + texteJour + syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as = @as + texteMois + syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += texteAnnee;
          break;
        case "MM/JJ/AAAA":
          @as += texteAnnee;
          @as = @as + syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += texteMois;
          @as = @as + syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += texteJour;
          break;
        case "AAAA/JJ/MM":
          @as += texteJour;
          @as = @as + syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += texteMois;
          @as = @as + syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += texteAnnee;
          break;
        case "JJ/AAAA/MM":
          @as += texteAnnee;
          @as = @as + syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += texteJour;
          @as = @as + syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += texteMois;
          break;
      }
      return @as;
    }

    /// <summary>
    /// Convert three numbers to a time string representation.
    /// </summary>
    /// <param name="heures">Number</param>
    /// <param name="minutes">Number</param>
    /// <param name="secondes">Number</param>
    internal static string JoinDateParts(int heures, int minutes, int secondes)
    {
      string texteHeures = PadDatePart(heures.ToString(CultureInfo.InvariantCulture));
      string texteMinutes = PadDatePart(minutes.ToString(CultureInfo.InvariantCulture));
      string texteSecondes = PadDatePart(secondes.ToString(CultureInfo.InvariantCulture));
      // The parts are always joined with ":", whatever the database syntax. Hour 9, minute 5,
      // second 0 gives "09:05:00".
      return texteHeures + @":" + texteMinutes + @":" + texteSecondes;
    }

    /// <summary>
    /// Converts a date and its <see cref="EnumChamp"/> to a SQL excepted string representation.
    /// </summary>
    /// <param name="syntaxe">ISyntaxeSQLOwner</param>
    /// <param name="type">Type</param>
    /// <param name="date">Date</param>
    private static string FormatDateValue(ISyntaxeSQLOwner syntaxe, EnumChamp type, DateTime date)
    {
      string resultat = syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimDateG];
      // Date writes only the date, Heure only the time, and DateHeure both, separated by one
      // space.
      if (type.IsIn(EnumChamp.Date, EnumChamp.DateHeure))
        resultat += FormatDateSql(syntaxe, date.Year, date.Month, date.Day);
      if (type == EnumChamp.DateHeure)
        resultat += ' ';
      if (type.IsIn(EnumChamp.DateHeure, EnumChamp.Heure))
        resultat += JoinDateParts(date.Hour, date.Minute, date.Second);
      return resultat + syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimDateD];
    }

    /// <summary>
    /// Converts a string and its <see cref="EnumChamp"/> to a SQL excepted string representation.
    /// </summary>
    /// <param name="valeur">Value</param>
    /// <param name="type">Type</param>
    /// <param name="syntaxe">ISyntaxeSQLOwner</param>
    internal static string FormatValue(string valeur, EnumChamp type, ISyntaxeSQLOwner syntaxe)
    {
      // Only the decimal comma is turned into a dot. The value is not otherwise validated or
      // quoted.
      if (EnumChamp.Decimal == type)
        return valeur.Replace(',', '.');
      // An empty date value falls into the switch and is returned as-is through the default case,
      // rather than being parsed.
      if (!type.IsIn(EnumChamp.DateHeure, EnumChamp.Heure, EnumChamp.Date) || string.IsNullOrEmpty(valeur))
        switch (type)
        {
          case EnumChamp.Texte:
            return FormulaClosureCache.DelimiterTexte(syntaxe, valeur);
          case EnumChamp.Booleen:
            // Booleans are upper-cased with the invariant culture and wrapped in the connection's
            // boolean delimiters.
            return syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimBoolG] + valeur?.ToUpperInvariant() + syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimBoolD];
          default:
            return valeur;
        }
      // Convert.ToDateTime parses with the current culture, so the input must match the thread
      // culture's date format.
      return FormatDateValue(syntaxe, type, Convert.ToDateTime(valeur));
    }

    /// <summary>
    /// Converts an "operateur logique" to its SQL string format.
    /// </summary>
    /// <param name="operateur">Operateur</param>
    /// <returns>String representation of the SQL string format of the "operateur logique"</returns>
    /// <exception cref="InterneException">Unsupported type</exception>
    private static string GetOperateurLogiqueSql(EnumOperateurLogique operateur)
    {
      switch (operateur)
      {
        case EnumOperateurLogique.Or:
          return " OR ";
        case EnumOperateurLogique.And:
          return " AND ";
      }
      // Only Or and And are supported. Any other value raises InterneException.
      throw new InterneException(Traduction.rs_CasNonPrevu);
    }

    /// <summary>
    /// Converts an "operateur" to its SQL string format.
    /// </summary>
    /// <param name="operateur">Operateur</param>
    /// <param name="sql">Resulting sql string builder</param>
    private static void AppendOperateur(EnumOperateur operateur, StringBuilder sql)
    {
      // An operator not listed here appends nothing.
      switch (operateur)
      {
        case EnumOperateur.EgalA:
          sql.Append("=");
          break;
        case EnumOperateur.SuperieurStrictA:
          sql.Append(">");
          break;
        case EnumOperateur.InferieurStrictA:
          sql.Append("<");
          break;
        case EnumOperateur.SuperieurEgalA:
          sql.Append(">=");
          break;
        case EnumOperateur.InferieurEgalA:
          sql.Append("<=");
          break;
        case EnumOperateur.DifferentDe:
          sql.Append("<>");
          break;
      }
    }

    /// <summary>
    /// Converts an "ChampSQL" to his string SQL format.
    /// </summary>
    /// <param name="champ">ColonneVIewComposite</param>
    /// <param name="connexion">Syntaxic provider.</param>
    /// <param name="baseDeDonnee">Data source provider.</param>
    /// <param name="sql">SQL under construction</param>
    /// <param name="execution">Execution type.</param>
    /// <param name="aliasProvider">Formule culture.</param>
    internal static void AppendChampSource(IChampSQL champ, IReadOnlyConnexion connexion, IReadOnlyBaseDeDonnee baseDeDonnee, StringBuilder sql, MyEnum.EnumTypeExecution execution, ITableAliasProvider aliasProvider)
    {
      // In a consolidation, a database found in this field's exclusion list gets a placeholder
      // table name instead of a real reference.
      if (connexion.IsConsolidationDeConnexion && champ.ReadOnlyBaseDeDonnesSansMoi.Contains(baseDeDonnee.Nom, StringComparer.CurrentCultureIgnoreCase))
      {
        sql.Append("_BASE_INEXISTANTE_");
        return;
      }
      RetourAvecErreur<string> x = ChampResolver.GetAliasTable(champ, connexion, baseDeDonnee, execution, aliasProvider);
      // If the table alias cannot be resolved, nothing is appended, not even the column name.
      if (!x.IsOperationReussie)
        return;
      sql.Append(x.Retour);
      sql.Append('.');
      string @as = connexion.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampG];
      string by = connexion.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampD];
      sql.Append(champ.GetNomSourceSQL(execution).FormaterAvecDelimiteurs(@as, by));
    }
    #endregion

    #region Jointure
    /// <summary>
    /// Convert a "Jointure" to a SQL join condition.
    /// </summary>
    /// <param name="jointure">Jointure</param>
    /// <param name="connexion">Syntaxic provider.</param>
    /// <param name="baseDeDonnee">Data source provider.</param>
    /// <param name="isCondition">Indent</param>
    /// <param name="execution">Execution type.</param>
    /// <param name="aliasProvider">Formule culture.</param>
    internal static string GetJointureSql(Jointure jointure, IReadOnlyConnexion connexion, IReadOnlyBaseDeDonnee baseDeDonnee, bool isCondition, MyEnum.EnumTypeExecution execution, ITableAliasProvider aliasProvider)
    {
      StringBuilder x = new();
      bool @do = false;
      EnumJointure @as;
      // Join filters are only generated when the join manages them. Extra filters are still
      // appended below either way.
      if (jointure.IsFiltreJointureGeree)
      {
        // With isCondition false, this builds the join-clause part. With isCondition true, it builds the join
        // condition.
        if (!isCondition)
        {
          if (EnumTypeJointure.Classic == connexion.GetTypeJointure)
          {
            if (jointure.IsFormule1Perso)
            {
              // A failed custom formula is silently omitted, which leaves the operator without a
              // left operand.
              RetourConversionFormule id = FormulaClosureCache.TraduireFormule(jointure.FormuleBase1, connexion, baseDeDonnee, 0, EnumAgregation.Aucune, execution, aliasProvider);
              if (id.IsOperationReussie)
                x.Append(id.Retour);
            }
            else
              AppendChampSource(jointure.Champ1, connexion, baseDeDonnee, x, execution, aliasProvider);
            AppendOperateur(jointure.Operateur, x);
            if (jointure.IsFormule2Perso)
            {
              RetourConversionFormule @if = FormulaClosureCache.TraduireFormule(jointure.FormuleBase2, connexion, baseDeDonnee, 0, EnumAgregation.Aucune, execution, aliasProvider);
              if (@if.IsOperationReussie)
                x.Append(@if.Retour);
            }
            else
              AppendChampSource(jointure.Champ2, connexion, baseDeDonnee, x, execution, aliasProvider);
          }
          else if (EnumTypeJointure.SQLServer == connexion.GetTypeJointure)
          {
            // For SQL Server, Droite gives RIGHT OUTER JOIN, Gauche gives LEFT OUTER JOIN, and
            // Totale gives FULL OUTER JOIN, followed by the table alias of the second field.
            @as = jointure.Type;
            if (@as == EnumJointure.Droite || @as == EnumJointure.Totale)
            {
              x.Append(@as == EnumJointure.Totale ? "FULL OUTER JOIN" : "RIGHT OUTER JOIN");
              x.Append(' ');
            }
            @as = jointure.Type;
            if (@as == EnumJointure.Gauche)
            {
              x.Append("LEFT OUTER JOIN");
              x.Append(' ');
            }
            x.Append(ChampResolver.GetAliasTable(jointure.Champ2, connexion, baseDeDonnee, execution, aliasProvider).Retour);
          }
        }
        else if (EnumTypeJointure.Classic != connexion.GetTypeJointure || jointure.Type != EnumJointure.Totale)
        {
          if (jointure.IsFormule1Perso)
          {
            RetourConversionFormule @in = FormulaClosureCache.TraduireFormule(jointure.FormuleBase1, connexion, baseDeDonnee, 0, EnumAgregation.Aucune, execution, aliasProvider);
            if (@in.IsOperationReussie)
              x.Append(@in.Retour);
          }
          else
            AppendChampSource(jointure.Champ1, connexion, baseDeDonnee, x, execution, aliasProvider);
          // The Oracle outer-join marker goes after the first operand for Droite joins and after
          // the second operand for Gauche joins.
          if (EnumTypeJointure.Oracle == connexion.GetTypeJointure && jointure.Type == EnumJointure.Droite)
          {
            x.Append(' ');
            x.Append("(+)");
          }
          AppendOperateur(jointure.Operateur, x);
          if (jointure.IsFormule2Perso)
          {
            RetourConversionFormule @is = FormulaClosureCache.TraduireFormule(jointure.FormuleBase2, connexion, baseDeDonnee, 0, EnumAgregation.Aucune, execution, aliasProvider);
            if (@is.IsOperationReussie)
              x.Append(@is.Retour);
          }
          else
            AppendChampSource(jointure.Champ2, connexion, baseDeDonnee, x, execution, aliasProvider);
          if (EnumTypeJointure.Oracle == connexion.GetTypeJointure && jointure.Type == EnumJointure.Gauche)
          {
            x.Append(' ');
            x.Append("(+)");
          }
        }
        // The flag records that a join condition precedes the extra filters, so they must be
        // joined with AND.
        if (x.Length > 0 && (isCondition || EnumTypeJointure.Classic == connexion.GetTypeJointure) && jointure.FiltresSupp.Enumerer().OfType<Filtre>().HasActif())
          @do = true;
      }
      if (jointure.FiltresSupp.Enumerer().OfType<Filtre>().HasActif())
      {
        // Newlines are flattened to spaces so the extra filters fit on the join line. Every AND
        // operator between filters gets an extra four-space indent.
        string ex = GetFiltreSql(jointure.FiltresSupp, connexion, baseDeDonnee, 0, execution, aliasProvider).Remplacer(" AND " + Environment.NewLine, "     AND " + Environment.NewLine, StringComparison.Ordinal).ReplaceNewLine("    ");
        if (@do)
          x.Append("AND ");
        x.Append(ex);
      }
      return x.ToString();
    }
    #endregion
  }
}
