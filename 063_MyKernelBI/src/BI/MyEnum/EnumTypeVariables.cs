/*
 * Variable groups, numbered implicitly, with Toutes at 0.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumTypeVariables
    {
        Toutes,
        EmailMessenger,
        EmailMessengerMailErreur,
        EmailMessengerPieceJointe,
        OneDrive,
        Data,
        CenterBE
    }
}
