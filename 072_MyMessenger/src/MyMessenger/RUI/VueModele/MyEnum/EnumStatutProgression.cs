/*
 * Four progress states; AFaire, being zero, is the default value.
 */
namespace MyMessenger.RUI.VueModele.MyEnum;

public enum EnumStatutProgression
{
    AFaire,
    EnCours,
    Termine,
    TermineAvecErreur
}
