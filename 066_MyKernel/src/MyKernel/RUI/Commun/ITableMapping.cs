/*
 * Contract exposing one read-only boolean, IsOuvert, that implementers report.
 */
namespace MyKernel.RUI.Commun;

public interface ITableMapping
{
    bool IsOuvert { get; }
}
