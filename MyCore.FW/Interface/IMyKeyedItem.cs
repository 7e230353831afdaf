namespace MyCore.FW.Interface
{
    /// <summary>
    ///     Élément qui donne sa clé à une <see cref="Classe.MyKeyedCollection{TKey, TItem}"/>.
    /// </summary>
    public interface IMyKeyedItem<out TKey>
    {
        TKey GetKey();
    }
}
