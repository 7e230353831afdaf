/*
 * Authorization states; similarly named members such as Interdit and Deny remain separate values.
 */
namespace MyKernel.BI.Securite.Enum
{
    public enum EnumAutorisation
    {
        Herited,
        Interdit,
        AutorisedModification,
        AutorisedConsommation,
        Autorised,
        RienFaire,
        Uninitialized,
        AutoriserExecuter,
        Deny,
        NonAutorise
    }
}
