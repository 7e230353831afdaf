/*
 * The connection state, with NonConnected as the default value 0.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumEtatConnexion
    {
        NonConnected,
        Connected
    }
}
