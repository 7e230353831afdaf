/*
 * Converts one gray diffusion into zero or more diffusions according to its flags. Each diffusion
 * is built by a Creer method that receives the same parent, user management and correspondence
 * table.
 */
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.Classe.MigrationGray;
using MyMessenger.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;

[ClasseAutomatized(Cle = "DiffusionGray", IsCopyable = false)]
internal sealed partial class DiffusionGray : DiffusionGrayBase, IEnregistrable
{
    internal override IEnumerable<DiffusionBase> CreateDiffusionEnumerator(DiffusionGroupe parent, GestionUtilisateurs gestionUtilisateurs, Dictionary<string, string> correspondances)
    {
        // The flags are tested independently. A diffusion with several of them set yields one
        // diffusion per flag, in this order, and with no flag set the sequence is empty.
        if (IsProgrammation)
            yield return CreerProgrammation(parent, gestionUtilisateurs, correspondances);

        if (IsLocalNetwork)
            yield return CreerReseauLocal(parent, gestionUtilisateurs, correspondances);

        if (IsCenter)
            yield return CreerCenter(parent, gestionUtilisateurs, correspondances);

        // Mail gets its own diffusion only when the other three flags are all false. For example,
        // IsMail together with IsCenter yields only the center diffusion.
        if (IsMail && !IsProgrammation && !IsLocalNetwork && !IsCenter)
            yield return CreerEnvoiCourriel(parent, gestionUtilisateurs, correspondances);
    }
}
