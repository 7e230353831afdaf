/*
 * Declares two dz-derived element holders with field-free constructors; ArrayLongElement passes 24
 * to its base and ArrayIntElement passes 11.
 */
using System;
using System.Security.Cryptography;
using Microsoft.EntityFrameworkCore;
using MyException.FW.Exceptions;
using MyPersistance.FW.BI;
using MyPersistance.FW.BI.Exceptions;
using MyPersistance.FW.BI.Interface;
using MyPersistance.FW.BI.Modeles.Query.Expressions;
using MyPersistance.FW.BI.Modeles.Query.SqlClause;
using MyPersistance.FW.Exceptions;

internal sealed class ArrayLongElement : dz
{
    private System.Array _values;
    private long _length;

    public ArrayLongElement() : base(24)
    {
    }
}

internal sealed class ArrayIntElement : dz
{
    private System.Array _enumValues;
    /// <summary>
    /// Sits beside _enumValues; nothing in this constructor fills either array.
    /// </summary>
    private int[] _enumOccurrencesByIndex;

    public ArrayIntElement() : base(11)
    {
    }
}
