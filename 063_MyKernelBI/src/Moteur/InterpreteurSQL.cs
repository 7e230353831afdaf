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
    /// <param name="a">IChampSQL</param>
    /// <param name="b">Aggregate function.</param>
    /// <param name="g">Syntaxic provider.</param>
    /// <param name="i">Data source provider.</param>
    /// <param name="m">Remove field alias.</param>
    /// <param name="u">Execution type.</param>
    /// <param name="x">Formule culture.</param>
    internal static RetourAvecErreur<string> GetChampSql(IChampSQL a, EnumAgregation b, IReadOnlyConnexion g, IReadOnlyBaseDeDonnee i, bool m, MyEnum.EnumTypeExecution u, ITableAliasProvider x)
    {
      // When the alias is to be removed, any execution type except RequeteDW returns only the
      // delimited SQL name. Aggregation and formula conversion are skipped entirely in that case.
      if (m && u != MyEnum.EnumTypeExecution.RequeteDW)
      {
        string ex = g.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampG];
        string id = g.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampD];
        return RetourAvecErreurHelper.Create(a.NomSQL.FormaterAvecDelimiteurs(ex, id));
      }
      StringBuilder @as = new();
      bool @do = true;
      // If the formula already aggregates, the field must not be wrapped again. That is the case
      // when it is SQL or Interne and no select-clause field formula uses SimpleCalcul, or when
      // the formula is SQL-aggregate-only.
      if (a.Calcul.IsIn(EnumCalcul.SQL, EnumCalcul.Interne) && a.FormuleTelbeZa.EnumererFormulesChamp().ToList(EnumTypeClause.Select).All(static c => c.ModeCalcul != EnumModeCalcul.SimpleCalcul) || a.FormuleTelbeZa.IsSqlAggregateOnly())
        @do = false;
      // This opens the aggregate function text. The closing parenthesis is added under the same
      // condition, so the output stays balanced.
      if (@do && b.IsNot(EnumAgregation.Aucune, EnumAgregation.Defaut))
        @as.Append(ChampResolver.GetOuvertureAgregation(b));
      if (a.Calcul == EnumCalcul.SQL)
      {
        // The formula is converted with indent 0 and no aggregation, because the aggregation
        // wrapper is added around it by this method.
        RetourConversionFormule id = FormulaClosureCache.TraduireFormule(a.FormuleTelbeZa, g, i, 0, null, u, x, true);
        if (id.IsOperationReussie)
          @as.Append(id.Retour);
        else
          return RetourAvecErreurHelper.CreateAvecErreur<string>(null, id.MessageErreur, id.DetailErreur);
      }
      else if (a is Champ Champ && Champ.ChampSource?.Calcul == EnumCalcul.SQL)
      {
        // A field whose source field is SQL-calculated takes the source formula rather than a
        // table column.
        RetourConversionFormule id = FormulaClosureCache.TraduireFormule(Champ.ChampSource.FormuleTelbeZa, g, i, 0, null, u, x, true);
        if (id.IsOperationReussie)
          @as.Append(id.Retour);
        else
          return RetourAvecErreurHelper.CreateAvecErreur<string>(null, id.MessageErreur, id.DetailErreur);
      }
      else
        AppendChampSource(a, g, i, @as, u, x);
      // This mirrors the opening check, closing the aggregate wrapper only when one was opened.
      if (@do && b.IsNot(EnumAgregation.Aucune, EnumAgregation.Defaut))
        @as.Append(')');
      return RetourAvecErreurHelper.Create(@as.ToString());
    }
    #endregion

    #region Query
    /// <summary>
    /// Convert a "IFiltreExecutionBase" to a SQL where condition.
    /// </summary>
    /// <param name="a">IFiltreExecutionBase</param>
    /// <param name="b">Syntaxic provider..</param>
    /// <param name="g">Data source provider.</param>
    /// <param name="i">Indent prefix.</param>
    /// <param name="m">Execution type.</param>
    /// <param name="u">Formule culture.</param>
    /// <returns>The interpreted SQL</returns>
    internal static string GetFiltreSql(IFiltreExecutionBase a, IReadOnlyConnexion b, IReadOnlyBaseDeDonnee g, int i, MyEnum.EnumTypeExecution m, ITableAliasProvider u)
    {
      if (a is IFiltreGroupeExecution IFiltreGroupeExecution) return GetFiltreGroupeSql(IFiltreGroupeExecution, b, g, i, true, m, u);
      // A simple filter that is inactive or set to "all" contributes an empty string.
      return ((IFiltreExecution)a).IsActifEtNotAll.Oui(GetFiltreSimpleSql((IFiltreExecution)a, b, g, i, m, u), string.Empty);
    }

    /// <summary>
    /// Convert a "IFiltreExecution" to a SQL where condition.
    /// </summary>
    /// <param name="a">Filtre</param>
    /// <param name="b">Syntaxic provider..</param>
    /// <param name="g">Data source provider.</param>
    /// <param name="i">Change indent.</param>
    /// <param name="m">Execution type.</param>
    /// <param name="u">Formule culture.</param>
    /// <returns>The interpreted SQL</returns>
    private static string GetFiltreSimpleSql(IFiltreExecution a, IReadOnlyConnexion b, IReadOnlyBaseDeDonnee g, int i, MyEnum.EnumTypeExecution m, ITableAliasProvider u)
    {
      string x = string.Empty;
      if (!a.IsActifEtNotAll)
        return string.Empty;
      if (a.Calcul == EnumCalcul.SQL)
      {
        EnumAgregation? @as = null;
        if (a.Agregation.IsAgreged())
          @as = a.Agregation;
        RetourConversionFormule by = FormulaClosureCache.TraduireFormule(a.FormuleTelbeZa, b, g, i, @as, m, u, true);
        if (by.IsOperationReussie)
        {
          // The indent is ECHAPPEMENT repeated i times, so indent 2 gives eight spaces.
          for (int @do = 0; @do < i; @do++)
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
    /// <param name="a">Filtre groupe</param>
    /// <param name="b">Syntaxic provider..</param>
    /// <param name="g">Data source provider.</param>
    /// <param name="i">Indent number.</param>
    /// <param name="m">Add indent.</param>
    /// <param name="u">Execution type.</param>
    /// <param name="x">Formule culture.</param>
    /// <returns>The interpreted SQL</returns>
    private static string GetFiltreGroupeSql(IFiltreGroupeExecution a, IReadOnlyConnexion b, IReadOnlyBaseDeDonnee g, int i, bool m, MyEnum.EnumTypeExecution u, ITableAliasProvider x)
    {
      if (!a.Liste.Any(static c => c.IsActifEtFiltreValide))
        return string.Empty;
      // A group holding exactly one group child is written without extra parentheses. The child is
      // rendered in place.
      bool @is = a.Liste.Count == 1 && a.Liste.All(static c => c.IsGroupe);
      // A group holding exactly one active simple filter is written without parentheses, at indent
      // 0, after the group's own indent and NOT prefix.
      bool on = a.Liste.Count == 1 && a.Liste.All(static c => c.IsActifEtNotAll);
      string @do = string.Empty;
      for (int ex = 0; ex < i; ex++)
        @do += ECHAPPEMENT;
      string by = string.Empty;
      if (m)
        by = @do;
      if (a.IsNot)
        by += "NOT ";
      if (on)
      {
        string? id = GetFiltreSimpleSql((IFiltreExecution)a.Liste[0], b, g, 0, u, x);
        if (string.IsNullOrEmpty(id))
          return string.Empty;
        by += id;
      }
      else if (@is)
      {
        // Passing false stops the nested group from indenting again, since the prefix already
        // holds the indent and any NOT.
        string? @if = GetFiltreGroupeSql((IFiltreGroupeExecution)a.Liste[0], b, g, i, false, u, x);
        if (string.IsNullOrEmpty(@if))
          return string.Empty;
        by += @if;
      }
      else
      {
        // Children are rendered one level deeper, and empty results are dropped so no operator is
        // left dangling. If every child renders empty, the whole group yields an empty string.
        List<string> @in = a.Liste.Select(c => GetFiltreSql(c, b, g, i + 1, u, x)).Where(static d => !string.IsNullOrEmpty(d)).ToList();
        if (!@in.Any())
          return string.Empty;
        by = by + '(' + Environment.NewLine.ToString();
        by += string.Join(@do + GetOperateurLogiqueSql(a.Operateur) + Environment.NewLine, @in);
        by = by + @do + ')' + Environment.NewLine.ToString();
      }
      return by;
    }

    /// <summary>
    /// Prefixes a single character date or time part.
    /// </summary>
    /// <param name="a">Date or time part</param>
    /// <returns>The prefixed date or time part</returns>
    private static string PadDatePart(string a)
    {
      // A single digit is padded with a zero. For example, 7 becomes "07", while 12
      // stays "12".
      if (a.Length == 1)
        return "0" + a;
      return a;
    }
    #endregion

    #region Misc
    /// <summary>
    /// Converts a date with all fields to the "ISyntaxeSQLOwner" specific string format.
    /// </summary>
    /// <param name="a">ISyntaxeSQLOwner</param>
    /// <param name="b">Number</param>
    /// <param name="g">Number</param>
    /// <param name="i">Number</param>
    internal static string FormatDateSql(ISyntaxeSQLOwner a, int b, int g, int i)
    {
      // Here b is the year, g the month and i the day, as passed from FormatDateValue.
      string m = PadDatePart(b.ToString(CultureInfo.InvariantCulture));
      string u = PadDatePart(g.ToString(CultureInfo.InvariantCulture));
      string x = PadDatePart(i.ToString(CultureInfo.InvariantCulture));
      string @as = string.Empty;
      // A format string not listed below leaves the result empty.
      switch (a.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.FormatDate])
      {
        // Day, then month, then year are written here. With separator "/" and 2024, 3, 7, the
        // result is "07/03/2024".
        case "JJ/MM/AAAA":
          @as = @as + x + a.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as = @as + u + a.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += m;
          break;
        case "MM/JJ/AAAA":
          @as += m;
          @as = @as + a.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += u;
          @as = @as + a.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += x;
          break;
        case "AAAA/JJ/MM":
          @as += x;
          @as = @as + a.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += u;
          @as = @as + a.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += m;
          break;
        case "JJ/AAAA/MM":
          @as += m;
          @as = @as + a.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += x;
          @as = @as + a.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.SeparateurDate];
          @as += u;
          break;
      }
      return @as;
    }

    /// <summary>
    /// Convert three numbers to a time string representation.
    /// </summary>
    /// <param name="a">Number</param>
    /// <param name="b">Number</param>
    /// <param name="g">Number</param>
    internal static string JoinDateParts(int a, int b, int g)
    {
      string i = PadDatePart(a.ToString(CultureInfo.InvariantCulture));
      string m = PadDatePart(b.ToString(CultureInfo.InvariantCulture));
      string u = PadDatePart(g.ToString(CultureInfo.InvariantCulture));
      // The parts are always joined with ":", whatever the database syntax. Hour 9, minute 5,
      // second 0 gives "09:05:00".
      return i + @":" + m + @":" + u;
    }

    /// <summary>
    /// Converts a date and its <see cref="EnumChamp"/> to a SQL excepted string representation.
    /// </summary>
    /// <param name="a">ISyntaxeSQLOwner</param>
    /// <param name="b">Type</param>
    /// <param name="g">Date</param>
    private static string FormatDateValue(ISyntaxeSQLOwner a, EnumChamp b, DateTime g)
    {
      string i = a.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimDateG];
      // Date writes only the date, Heure only the time, and DateHeure both, separated by one
      // space.
      if (b.IsIn(EnumChamp.Date, EnumChamp.DateHeure))
        i += FormatDateSql(a, g.Year, g.Month, g.Day);
      if (b == EnumChamp.DateHeure)
        i += ' ';
      if (b.IsIn(EnumChamp.DateHeure, EnumChamp.Heure))
        i += JoinDateParts(g.Hour, g.Minute, g.Second);
      return i + a.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimDateD];
    }

    /// <summary>
    /// Converts a string and its <see cref="EnumChamp"/> to a SQL excepted string representation.
    /// </summary>
    /// <param name="a">Value</param>
    /// <param name="b">Type</param>
    /// <param name="g">ISyntaxeSQLOwner</param>
    internal static string FormatValue(string a, EnumChamp b, ISyntaxeSQLOwner g)
    {
      // Only the decimal comma is turned into a dot. The value is not otherwise validated or
      // quoted.
      if (EnumChamp.Decimal == b)
        return a.Replace(',', '.');
      // An empty date value falls into the switch and is returned as-is through the default case,
      // rather than being parsed.
      if (!b.IsIn(EnumChamp.DateHeure, EnumChamp.Heure, EnumChamp.Date) || string.IsNullOrEmpty(a))
        switch (b)
        {
          case EnumChamp.Texte:
            return FormulaClosureCache.DelimiterTexte(g, a);
          case EnumChamp.Booleen:
            // Booleans are upper-cased with the invariant culture and wrapped in the connection's
            // boolean delimiters.
            return g.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimBoolG] + a?.ToUpperInvariant() + g.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimBoolD];
          default:
            return a;
        }
      // Convert.ToDateTime parses with the current culture, so the input must match the thread
      // culture's date format.
      return FormatDateValue(g, b, Convert.ToDateTime(a));
    }

    /// <summary>
    /// Converts an "operateur logique" to its SQL string format.
    /// </summary>
    /// <param name="a">Operateur</param>
    /// <returns>String representation of the SQL string format of the "operateur logique"</returns>
    /// <exception cref="InterneException">Unsupported type</exception>
    private static string GetOperateurLogiqueSql(EnumOperateurLogique a)
    {
      switch (a)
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
    /// <param name="a">Operateur</param>
    /// <param name="b">Resulting sql string builder</param>
    private static void AppendOperateur(EnumOperateur a, StringBuilder b)
    {
      // An operator not listed here appends nothing.
      switch (a)
      {
        case EnumOperateur.EgalA:
          b.Append("=");
          break;
        case EnumOperateur.SuperieurStrictA:
          b.Append(">");
          break;
        case EnumOperateur.InferieurStrictA:
          b.Append("<");
          break;
        case EnumOperateur.SuperieurEgalA:
          b.Append(">=");
          break;
        case EnumOperateur.InferieurEgalA:
          b.Append("<=");
          break;
        case EnumOperateur.DifferentDe:
          b.Append("<>");
          break;
      }
    }

    /// <summary>
    /// Converts an "ChampSQL" to his string SQL format.
    /// </summary>
    /// <param name="a">ColonneVIewComposite</param>
    /// <param name="b">Syntaxic provider.</param>
    /// <param name="g">Data source provider.</param>
    /// <param name="i">SQL under construction</param>
    /// <param name="m">Execution type.</param>
    /// <param name="u">Formule culture.</param>
    internal static void AppendChampSource(IChampSQL a, IReadOnlyConnexion b, IReadOnlyBaseDeDonnee g, StringBuilder i, MyEnum.EnumTypeExecution m, ITableAliasProvider u)
    {
      // In a consolidation, a database found in this field's exclusion list gets a placeholder
      // table name instead of a real reference.
      if (b.IsConsolidationDeConnexion && a.ReadOnlyBaseDeDonnesSansMoi.Contains(g.Nom, StringComparer.CurrentCultureIgnoreCase))
      {
        i.Append("_BASE_INEXISTANTE_");
        return;
      }
      RetourAvecErreur<string> x = ChampResolver.GetAliasTable(a, b, g, m, u);
      // If the table alias cannot be resolved, nothing is appended, not even the column name.
      if (!x.IsOperationReussie)
        return;
      i.Append(x.Retour);
      i.Append('.');
      string @as = b.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampG];
      string by = b.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimChampD];
      i.Append(a.GetNomSourceSQL(m).FormaterAvecDelimiteurs(@as, by));
    }
    #endregion

    #region Jointure
    /// <summary>
    /// Convert a "Jointure" to a SQL join condition.
    /// </summary>
    /// <param name="a">Jointure</param>
    /// <param name="b">Syntaxic provider.</param>
    /// <param name="g">Data source provider.</param>
    /// <param name="i">Indent</param>
    /// <param name="m">Execution type.</param>
    /// <param name="u">Formule culture.</param>
    internal static string GetJointureSql(Jointure a, IReadOnlyConnexion b, IReadOnlyBaseDeDonnee g, bool i, MyEnum.EnumTypeExecution m, ITableAliasProvider u)
    {
      StringBuilder x = new();
      bool @do = false;
      EnumJointure @as;
      // Join filters are only generated when the join manages them. Extra filters are still
      // appended below either way.
      if (a.IsFiltreJointureGeree)
      {
        // With i false, this builds the join-clause part. With i true, it builds the join
        // condition.
        if (!i)
        {
          if (EnumTypeJointure.Classic == b.GetTypeJointure)
          {
            if (a.IsFormule1Perso)
            {
              // A failed custom formula is silently omitted, which leaves the operator without a
              // left operand.
              RetourConversionFormule id = FormulaClosureCache.TraduireFormule(a.FormuleBase1, b, g, 0, EnumAgregation.Aucune, m, u);
              if (id.IsOperationReussie)
                x.Append(id.Retour);
            }
            else
              AppendChampSource(a.Champ1, b, g, x, m, u);
            AppendOperateur(a.Operateur, x);
            if (a.IsFormule2Perso)
            {
              RetourConversionFormule @if = FormulaClosureCache.TraduireFormule(a.FormuleBase2, b, g, 0, EnumAgregation.Aucune, m, u);
              if (@if.IsOperationReussie)
                x.Append(@if.Retour);
            }
            else
              AppendChampSource(a.Champ2, b, g, x, m, u);
          }
          else if (EnumTypeJointure.SQLServer == b.GetTypeJointure)
          {
            // For SQL Server, Droite gives RIGHT OUTER JOIN, Gauche gives LEFT OUTER JOIN, and
            // Totale gives FULL OUTER JOIN, followed by the table alias of the second field.
            @as = a.Type;
            if (@as == EnumJointure.Droite || @as == EnumJointure.Totale)
            {
              x.Append(@as == EnumJointure.Totale ? "FULL OUTER JOIN" : "RIGHT OUTER JOIN");
              x.Append(' ');
            }
            @as = a.Type;
            if (@as == EnumJointure.Gauche)
            {
              x.Append("LEFT OUTER JOIN");
              x.Append(' ');
            }
            x.Append(ChampResolver.GetAliasTable(a.Champ2, b, g, m, u).Retour);
          }
        }
        else if (EnumTypeJointure.Classic != b.GetTypeJointure || a.Type != EnumJointure.Totale)
        {
          if (a.IsFormule1Perso)
          {
            RetourConversionFormule @in = FormulaClosureCache.TraduireFormule(a.FormuleBase1, b, g, 0, EnumAgregation.Aucune, m, u);
            if (@in.IsOperationReussie)
              x.Append(@in.Retour);
          }
          else
            AppendChampSource(a.Champ1, b, g, x, m, u);
          // The Oracle outer-join marker goes after the first operand for Droite joins and after
          // the second operand for Gauche joins.
          if (EnumTypeJointure.Oracle == b.GetTypeJointure && a.Type == EnumJointure.Droite)
          {
            x.Append(' ');
            x.Append("(+)");
          }
          AppendOperateur(a.Operateur, x);
          if (a.IsFormule2Perso)
          {
            RetourConversionFormule @is = FormulaClosureCache.TraduireFormule(a.FormuleBase2, b, g, 0, EnumAgregation.Aucune, m, u);
            if (@is.IsOperationReussie)
              x.Append(@is.Retour);
          }
          else
            AppendChampSource(a.Champ2, b, g, x, m, u);
          if (EnumTypeJointure.Oracle == b.GetTypeJointure && a.Type == EnumJointure.Gauche)
          {
            x.Append(' ');
            x.Append("(+)");
          }
        }
        // The flag records that a join condition precedes the extra filters, so they must be
        // joined with AND.
        if (x.Length > 0 && (i || EnumTypeJointure.Classic == b.GetTypeJointure) && a.FiltresSupp.Enumerer().OfType<Filtre>().HasActif())
          @do = true;
      }
      if (a.FiltresSupp.Enumerer().OfType<Filtre>().HasActif())
      {
        // Newlines are flattened to spaces so the extra filters fit on the join line. Every AND
        // operator between filters gets an extra four-space indent.
        string ex = GetFiltreSql(a.FiltresSupp, b, g, 0, m, u).Remplacer(" AND " + Environment.NewLine, "     AND " + Environment.NewLine, StringComparison.Ordinal).ReplaceNewLine("    ");
        if (@do)
          x.Append("AND ");
        x.Append(ex);
      }
      return x.ToString();
    }
    #endregion
  }
}
