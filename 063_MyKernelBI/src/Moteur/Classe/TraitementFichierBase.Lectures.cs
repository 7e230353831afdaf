using System;
using System.Collections.Generic;
using MyException.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;

namespace MyKernel.BI.Moteur.Classe
{
    /// <summary>
    /// Les deux lectures qu'ExecutionFichierBase demande à son lecteur : les
    /// enregistrements du fichier pour les champs de destination, et la comparaison des colonnes lues avec le modèle.
    /// </summary>
    public abstract partial class TraitementFichierBase
    {
        internal abstract RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GetListEnregistrement(IReadOnlyList<Champ> champs, Func<EnumEtatExecution> etatExecution, ModeleFichier modeleFichier, int index = -1);

        internal abstract bool AppliquerModele(List<Champ> champs, ModeleFichier modeleFichier);
    }
}
