/*
 * Contract for stored entities: each exposes a settable string key named Index.
 */
namespace MyLiteDB.Database.Entity;

public interface ILiteEntitty
{
    string Index { set; get; }
}
