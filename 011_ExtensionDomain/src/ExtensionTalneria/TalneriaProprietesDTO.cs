/*
 * Flat string form of the URL and credentials that the validator checks.
 */
namespace Extension.Domain.ExtensionTalneria;

public sealed record TalneriaProprietesDTO(string Url, string Login, string MotDePasse);
