/*
 * Converts each value of a record, in place, to the type of the SQL field at the same position.
 */
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using System.Collections.Generic;

namespace MyKernel.Engine.Moteur.Helper
{
    public static class EnregistrementHelper
    {
        public static void ConvertirValeursToTypeChamp(this Enregistrement enregistrement, IReadOnlyList<IChampSQL> champs)
        {
            for (int i = 0; i < enregistrement.Taille; i++)
            {
                // champs must have at least Taille entries, because field i gives the target type
                // for value i.
                enregistrement[i] = GenerateurListeEnregistrementKernel.ConvertirValeur(enregistrement[i], champs[i].TypeAvecAgregation);
            }
        }
    }
}
