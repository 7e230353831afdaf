/*
 * Immutable record pairing a property name with an error code and message.
 */
using System.Runtime.CompilerServices;

namespace Extension.Domain.Commun;

public sealed record CodeErreur(string NomPropriete, string Code, string MessageErreur);
