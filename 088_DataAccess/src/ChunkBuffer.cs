/*
 * Holds a capacity fixed at construction, plus a length and offset that callers can change.
 */
namespace DataAccess{
internal class ChunkBuffer{
public readonly int Capacity;
public int Length;
public int Offset;
public ChunkBuffer(int capacity){
this.Capacity=capacity;
}}
}
