/*
 * Table header layouts take int values 0 to 13 in declaration order, so inserting or reordering
 * members changes every later value.
 */
namespace MyBuilder.Engine.MyEnum;

public enum EnumDispositionEnteteTableau : int
{
    LibelleSurValeur,
    LibelleGaucheValeur2Cellules,
    LibelleGaucheValeur1Cellule,
    Aucun,
    Aplat,
    AucuneTraduction,
    Continu,
    Defaut,
    EnteteColonne,
    EnteteLigne,
    GaucheParDefaut,
    Libelle,
    Rien,
    Table
}
