/*
 * Gives the translated label for each way of handling an existing file, Ecraser or Deplacer; any
 * other value throws ArgumentOutOfRangeException.
 */
using System;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class FichierExistantHelper
{
    public static string GetLibelle(this EnumFichierExistant existe)
    {
        return existe switch
        {
            EnumFichierExistant.Ecraser => Traduction.rs_EcraserFichierExistant,
            EnumFichierExistant.Deplacer => Traduction.rs_RenommerFichierExistant,
            _ => throw new ArgumentOutOfRangeException("Cas non prevu"),
        };
    }
}
