/*
 * Contract exposing read-write ObjetUndoRedo and CorpsUndoRedo strings and a read-only
 * EnumTypeVariables value.
 */
using MyKernel.BI.BI.MyEnum;

internal interface IUndoRedoEditable
{
    string ObjetUndoRedo { get; set; }

    string CorpsUndoRedo { get; set; }

    EnumTypeVariables TypeVariables { get; }
}
