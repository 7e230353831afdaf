/*
 * Options subtype for a connection: the credentials go to the base with all three flags false and
 * no read-only list, while server, project, folder and model are held privately.
 */
using System.Collections.Generic;
using GalroVik.FW.Helper;

internal sealed class ConnectionOptions : Options {
    private readonly string _serveur;
    private readonly string _projet;
    private readonly string _dossier;
    private readonly string _modele;
    internal ConnectionOptions(string serveur, string projet, string identifiant = "", string motDePasse = "", string dossier = "", string modele = "") : base(false, false, false, identifiant, motDePasse, (IReadOnlyList<string>)null) {
        _serveur = serveur;
        _dossier = dossier;
        _modele = modele;
        _projet = projet;
    }
}
