/*
 * The destinations a diffusion can be sent to, from the local network to the cloud.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumTypeDiffusion
    {
        ReseauLocal,
        Email,
        ServeurFTP,
        Center,
        Cloud,
        CenterBE,
        EtablieLocalement
    }
}
