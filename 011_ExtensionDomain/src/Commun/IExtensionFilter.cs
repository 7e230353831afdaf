/*
 * Identifies one extension within a project by two string ids.
 */
namespace Extension.Domain.Commun
{
    public interface IExtensionFilter
    {
        string IdProject { get; }
        string IdExtension { get; }
    }
}
