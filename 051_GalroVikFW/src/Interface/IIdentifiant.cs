using System;

namespace GalroVik.FW.Interface
{
    /// <summary>
    /// Typed identifier of an element, compared by value with other identifiers.
    /// </summary>
    public interface IIdentifiant : IEquatable<IIdentifiant>
    {
    }
}
