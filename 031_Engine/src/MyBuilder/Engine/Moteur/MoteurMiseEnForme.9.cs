using MyBuilder.Engine.Moteur.Interface;

namespace MyBuilder.Engine.Moteur
{
	public static partial class MoteurMiseEnForme<T> where T : ICelluleMoteurMiseEnForme<T>
	{
	}
}
