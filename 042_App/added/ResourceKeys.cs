namespace GalroVik.RUI.Consts
{
    /// <summary>
    /// The keys of the shared styles, as the windows look them up: the class's name, a dot, the style's name.
    /// </summary>
    public static class ResourceKeys
    {
        public const string DataGridColumnHeaderStyle = nameof(ResourceKeys) + "." + nameof(DataGridColumnHeaderStyle);
    }
}
