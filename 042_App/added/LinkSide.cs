namespace App.Views
{
    /// <summary>
    /// Side of a field's box that a join line leaves from or reaches: east (right) or west (left).
    /// </summary>
    internal enum LinkSide
    {
        Est,
        Ouest,
    }
}
