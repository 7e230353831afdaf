using System;
using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.Engine.Moteur;

// Les accesseurs des sous-classes du fusionneur et de la requête fusionnée (leurs noms sont
// ceux de leurs usages dans FusionneurEnregistrementGenerique).
public sealed partial class FusionneurEnregistrementGenerique
{
    private sealed partial class Clef
    {
        /// <summary>Le type de la valeur de la clef.</summary>
        internal EnumChamp GetTypeValeur() => _type;

        internal void SetTypeValeur(EnumChamp type) => _type = type;

        /// <summary>
        /// Replie une valeur dans la clef : un champ présent dans plusieurs requêtes de gauche donne une seule clef, dont
        /// la valeur est la première qui n'est pas nulle (avec son type).
        /// </summary>
        internal void ReplierValeur(EnumChamp type, object valeur)
        {
            if (_valeur == null && valeur != null)
            {
                _type = type;
                _valeur = valeur;
            }
        }

        /// <summary>La valeur de la clef.</summary>
        internal object GetValeur() => _valeur;
    }

    private sealed partial class ChampFusion
    {
        /// <summary>Les positions (type, index dans l'enregistrement) du champ, une par requête qui le porte.</summary>
        internal List<Tuple<EnumChamp, int>> GetPositions() => _types;
    }

    private sealed partial class SensFusion
    {
        /// <summary>Les champs partagés de ce côté de la jonction, dans l'ordre de leur première position.</summary>
        internal IReadOnlyList<ChampFusion> GetChamps() => _tuples;

        /// <summary>Vrai quand ce côté de la jonction peut toujours être fusionné.</summary>
        internal bool IsToujoursFusionnable() => _isTjrsFusionnable;
    }
}

internal static class RequeteFusionHelper
{
    /// <summary>La largeur de l'enregistrement de la requête.</summary>
    internal static int GetTailleEnregistrement(this RequeteFusion requete) => requete.Get_TailleDeLenregistrement();

    /// <summary>Les tags (champs partagés) reçus par la requête.</summary>
    internal static IReadOnlyList<ITag> GetTags(this RequeteFusion requete) => requete.ObtenirTags();

    /// <summary>Vrai quand la requête a reçu tous les tags attendus : elle peut être fusionnée.</summary>
    internal static bool IsTagsAttendusObtenus(this RequeteFusion requete) => requete.Retour_Nombre_De_Tags_Attendu_Obtenu();
}
