namespace MyBuilder.Engine.MyEnum;

public enum EnumDispositionEnteteTableau : int
{
    LibelleSurValeur,
    LibelleGaucheValeur2Cellules,
    LibelleGaucheValeur1Cellule,
    Aucun
}
