/*
 * Immutable row-column pair; ToString gives the row, a dot, then the column, e.g. 3.7.
 */
namespace DataAccess{
internal sealed class CellPosition{
public readonly int Row;
public readonly int Column;
public CellPosition(int row,int column){
Row=row;
this.Column=column;
}
public override string ToString(){
return Row+"."+this.Column;
}}
}
