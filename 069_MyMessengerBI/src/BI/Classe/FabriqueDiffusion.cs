/*
 * Maps an EnumTypeDiffusion value to a new diffusion object built with the given name and parent
 * group. Every case returns a type assignable to DiffusionLocal, and any value without a case
 * throws ArgumentOutOfRangeException.
 */
using System;
using MyKernel.BI.BI.MyEnum;
using MyMessenger.BI.BI.Classe;

namespace MyMessenger.BI.BI.Classe;

public static class FabriqueDiffusion
{
    public static DiffusionLocal Creer(EnumTypeDiffusion type, string nom, DiffusionGroupe? parent)
    {
        switch (type)
        {
            case EnumTypeDiffusion.ReseauLocal:
                return new DiffusionLocal(nom, parent);
            case EnumTypeDiffusion.Email:
                return new DiffusionEmail(nom, parent);
            case EnumTypeDiffusion.ServeurFTP:
                return new DiffusionFTP(nom, parent);
            case EnumTypeDiffusion.Center:
                return new DiffusionCenter(nom, parent);
            case EnumTypeDiffusion.Cloud:
                return new DiffusionDrive(nom, parent);
            case EnumTypeDiffusion.CenterBE:
                return new DiffusionCenterBE(nom, parent);
            // Reached by any value not listed above, for example an integer cast to
            // EnumTypeDiffusion that matches no member.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
