using System;
using MyKernel.BI.Execution;

namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// No values are set explicitly, so inserting or reordering members shifts every value after
    /// that point.
    /// </summary>
    public enum EnumFormule
    {
        #region Opérateurs
        #region Binaire
        #region Relationnel
        // Binaire Relationnel
        Equals,
        NotEquals,
        GreaterThan,
        GreaterOrEqualsThan,
        LessThan,
        LessOrEqualsThan,
        Between,
        NotBetween,
        BeginsWith,
        NotBeginsWith,
        Contains,
        NotContains,
        EndsWith,
        NotEndsWith,
        #region Date
        Date,
        DateTime,
        #endregion Date
        #endregion Relationnel

        #region Numérique
        /// <summary>
        /// This region holds the functions, and their order sets their numbers.
        /// </summary>
        Abs,
        Addition,
        And,
        BoolToStr,
        BoolToFloat,
        BoolToInt,
        Capitalize,
        CaseWhen,
        Ceil,
        Char,
        Concat,
        Correspondance2Param,
        Correspondance3Param,
        Correspondance,
        DateOf,
        DateSAPToDate,
        DateTimeToFloat,
        DateTimeToStr,
        DateToDateSAP,
        DateToStr,
        DayOf,
        DayOfTheWeek,
        DayOfTheYear,
        DaysInAMonth,
        DaysInAYear,
        DaysInMonth,
        DaysInYear,
        DaySpan,
        Decimal,
        Delete,
        EncodeDate,
        EncodeDateHeure,
        Entier,
        EtlTag,
        Exp,
        Extract,
        FloatToDateTime,
        FloatToDate,
        FloatToTime,
        FloatToStr,
        FloatToBool,
        IntToStr,
        IntToBool,
        Floor,
        FormuleChamp,
        HourOf,
        HourSpan,
        If,
        IfNullZero,
        IfZeroNull,
        Inc,
        IncDay,
        IncHour,
        IncMinute,
        IncMonth,
        IncSecond,
        IncWeek,
        IncYear,
        Insert,
        IsNull,
        Left,
        Length,
        LowerCase,
        Max,
        Mid,
        Min,
        MinuteOf,
        MinuteOfTheDay,
        MinuteSpan,
        Mod,
        MonthOf,
        MonthSpan,
        Multiplication,
        Not,
        Null,
        NullString,
        NullDate,
        Or,
        Power,
        PreviousRecord,
        Quote,
        Bracket1,
        Bracket2,
        Random,
        ReEncodeDate,
        RepeatLeft,
        RepeatRight,
        Right,
        Round,
        RoundTo,
        Search,
        SearchFrom,
        SecondOf,
        MilliSecondOf,
        SecondOfTheHour,
        SecondSpan,
        Sign,
        Sqr,
        Sqrt,
        StringReplace,
        StrToBool,
        StrToDate,
        StrToDateTime,
        StrToFloat,
        StrToInt,
        StrToTime,
        Test,
        Texte,
        Time,
        TimeOf,
        TimeToStr,
        TimeToNum,
        Trim,
        TrimLeft,
        TrimRight,
        Trunc,
        TruncTo,
        UpperCase,
        WeekOf,
        WeekOfTheMonth,
        WeekSpan,
        YearOf,
        YearSpan,
        #endregion Numérique

        #endregion Binaire
        #endregion Opérateurs

        #region Constantes
        /// <summary>
        /// Constants follow the functions.
        /// </summary>
        False,
        True,
        #endregion Constantes


        #region FormuleVariables
        /// <summary>
        /// These members are variables that are resolved at run time.
        /// </summary>
        ConnexionName,
        DatabaseName,
        ETLDate,
        ETLDateOK,
        ModelFullName,
        ModelName,
        Now,
        #endregion FormuleVariables

        #region Filtres
        /// <summary>
        /// The filter families come as groups of seven types each, in the order String, Integer,
        /// Float, Date, DateTime, Time and Boolean.
        /// </summary>
        SQLString,
        SQLInteger,
        SQLFloat,
        SQLDate,
        SQLDateTime,
        SQLTime,
        SQLBoolean,

        /// <summary>
        /// This group is the aggregated form of the SQL family.
        /// </summary>
        SQLStringAgrege,
        SQLIntegerAgrege,
        SQLFloatAgrege,
        SQLDateAgrege,
        SQLDateTimeAgrege,
        SQLTimeAgrege,
        SQLBooleanAgrege,

        ExcelString,
        ExcelInteger,
        ExcelFloat,
        ExcelDate,
        ExcelDateTime,
        ExcelTime,
        ExcelBoolean,

        /// <summary>
        /// The Zone family has an eighth member, ZoneFile.
        /// </summary>
        ZoneString,
        ZoneInteger,
        ZoneFloat,
        ZoneDate,
        ZoneDateTime,
        ZoneTime,
        ZoneBoolean,
        ZoneFile,

        AttributString,
        AttributInteger,
        AttributFloat,
        AttributDate,
        AttributDateTime,
        AttributTime,
        AttributBoolean,

        VariableString,
        VariableInteger,
        VariableFloat,
        VariableDate,
        VariableDateTime,
        VariableTime,
        VariableBoolean,

        /// <summary>
        /// These are the type checks and regular expression functions.
        /// </summary>
        IsDateTime,
        IsFloat,
        IsInterger,
        RegExp,
        RegExpExtract,
        RegExpExtract3Params,
        RegExpReplace,

        /// <summary>
        /// These are the geographic lookups and normalisations.
        /// </summary>
        MunicipalityNameExist,
        PostalCodeExist,
        MunicipalityExist,
        DepartmentNumberOfMunicipality,
        DepartmentNameExist1Param,
        DepartmentNameExist,
        DepartmentNumberExist,
        DepartmentNameFromNumber,
        DepartmentNumberFromName,
        PrefectureOfDepartment,
        RegionNameExist1Param,
        RegionNameExist,
        RegionOfDepartment,
        CountryNameExist,
        CapitalOfCountry,
        NormalizeCountry,
        NormalizeRegion1Param,
        NormalizeRegion,
        NormalizeDepartment1Param,
        NormalizeDepartment,
        NormalizeMunicipality3Param,
        NormalizeMunicipality,
        MunicipalityNameFromPostalCode,
        TelbeZa,
        #endregion Filtres
        #region Formules des listes de FormuleBIHelper (ajoutées à la fin, les valeurs précédentes ne bougent pas)
        Pi,
        Aujourdhui,
        Maintenant,
        Guid,
        Cos,
        Acos,
        Cosh,
        Sin,
        Asin,
        Sinh,
        Tan,
        Atan,
        Tanh,
        Atan2,
        ToDeg,
        ToRad,
        Ln,
        Log,
        Carre,
        Cubique,
        Racine,
        RacineCubique,
        Puissance,
        Arrondi,
        Frac,
        Partie,
        Modulo,
        Multiplier,
        Diviser,
        Euclice,
        Valeur,
        Montant,
        Age,
        DateTimeToTicks,
        FloatToStr2,
        StrToFloat3,
        AdresseBAN,
        CarreauInsee1km,
        CodeCommuneInsee,
        CodePostalInfo,
        CodePostalVille,
        CommuneByCodePostal,
        #endregion
        // An SQL query inlaid in a formula (the formula editor shows its parameters as pairs)
        IncrustationSqlRequeteSql,
        // ConvertisseurFormuleVM's conversion of a real rounded to an integer
        Arrondir_en_entier,
        // ConvertisseurFormuleVM's conversion of a formula turned into a boolean
        Boolean,
        // ConvertisseurFormuleVM's conversion of a boolean to a date
        Boolean_vers_date,
        // ConvertisseurFormuleVM's conversion of a boolean to a date and time
        Boolean_vers_date_heure,
        // ConvertisseurFormuleVM's conversion of a formula turned into a date and time
        Date_heure,
        // ConvertisseurFormuleVM's conversion of a date and time to a boolean
        Date_heure_vers_boolean,
        // ConvertisseurFormuleVM's conversion of a date to a boolean
        Date_vers_boolean,
        // ConvertisseurFormuleVM's conversion of a date to an integer
        Date_vers_entier,
        // ConvertisseurFormuleVM's conversion of a date to an amount
        Date_vers_montant,
        // ConvertisseurFormuleVM's conversion of a date to a real
        Date_vers_reel,
        // ConvertisseurFormuleVM's conversion of a formula's function result to a boolean
        Fonction_vers_boolean,
        // ConvertisseurFormuleVM's conversion of a formula's function result to a date
        Fonction_vers_date,
        // ConvertisseurFormuleVM's conversion of a formula's function result to a date and time
        Fonction_vers_date_heure,
        // ConvertisseurFormuleVM's conversion of a formula's function result to an integer
        Fonction_vers_entier,
        // ConvertisseurFormuleVM's conversion of a formula's function result to an amount
        Fonction_vers_montant,
        // ConvertisseurFormuleVM's conversion of a formula's function result to a real
        Fonction_vers_reel,
        // ConvertisseurFormuleVM's conversion of a real formatted as an amount
        Formater_montant,
        // ConvertisseurFormuleVM's conversion of a formula turned into a real
        Reel,
        // ConvertisseurFormuleVM's conversion of a real to a date
        Reel_vers_date,
        // MyData's location formulas, written in a field's validation formula from its location reference
        LatlonVersPays,
        LatlonVersVille,
        VilleVersPays,
        // a city's postal code in a country: the field, then the city field
        VilleVersCpDansPays,
        // a join command, whose third parameter is a measure, and the command formula that replaces it in a field's validation
        Jointurecommande,
        Mesure,
        Commande,
        // the sub-query function that a destination field applies or removes
        SousRequete,
        // a formula text that is a plain expression
        Expression,
    }
}
