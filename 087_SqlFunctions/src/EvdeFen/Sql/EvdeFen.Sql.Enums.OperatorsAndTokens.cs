namespace EvdeFen.Sql
{
    public enum SqlOperationType {
        CONCAT,
        PLUS,
        MINUS,
        MULTIPLY,
        DIVIDE,
        MODULUS,
        BitwiseAND // '&'
    }

    /// <summary>
    /// Unknown comes first, so an uninitialized operator is Unknown rather than And.
    /// </summary>
    public enum SqlLogicalOperator {
        Unknown, 
        And, 
        Or
    }  

    public enum PIVOTType {
        PIVOT, 
        UNPIVOT
    }

	public enum SqlAlterOptions
	{
		ADD_COLUMN,
		ALTER_COLUMN,
		DROP_COLUMN,
		RENAME_COLUMN,
		RENAME_TABLE,
		ADD_FOREIGN_KEY,
        DROP_CONSTRAINT,
        ADD_CONSTRAINT
	}

    /// <summary>
    /// Members are numbered implicitly from Identifier at 0. Reordering or inserting members
    /// changes any kind compared or stored as a number.
    /// </summary>
    public enum TokenKind {
        Identifier, //Could be a function, or a table name, or an entity in the system
        Keyword, //For things like SELECT, INSERT, UPDATE
        Parameter, //Binding to a parameter
        Str, //A string surrounded with some kind of quote (single or double)
        UnquotedStr, //Unquoted string, separated by """ or '''
        Number, //A numeral
        Bool, 
        Operator, //symbol such as <>!+()[]:;,.?*/=-?&|<>{}@~
        Comment, //A symbol for a comment
        Open, //let's handle brackets and quotes separately
        Close, //EX: "OPEN, fun, CLOSE" for fun()
        Dot,
        Null,
        ESCInitiator, //Escape clause
        ESCTerminator, //End of an escape clause
        Reference
    }

    public enum SqlValueType {
        UNKNOWN, //for nulls and unknowns, used by conversions
        NULL, //represents a typed null so that we can differentiate (at times) between NULLs, as appropriate
        STRING,
        BOOLEAN,
        NUMBER,
        DATETIME,
        BINARY,
        DOUBLE
    }

    #region DDL Syntax Types
    public enum TableConstraintType {
        UNIQUE,
        PRIMARY_KEY,
        FOREIGN_KEY,
        CHECK
    }

    /// <summary>
    /// Fields run from YEAR at 0 to MICROSECOND at 9. Inserting a member renumbers every field
    /// after it.
    /// </summary>
    public enum SqlIntervalFieldTypes {
        YEAR,
        QUARTER,
        MONTH,
        WEEK,
        DAY,
        HOUR,
        MINUTE,
        SECOND,
        MILLISECOND,
        MICROSECOND
    }
    #endregion
}
