namespace App.Views
{
    /// <summary>
    /// Edges of a drag canvas's view that the mouse is near; combined when it is near a corner.
    /// </summary>
    [System.Flags]
    internal enum EdgeZone
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8,
    }
}
