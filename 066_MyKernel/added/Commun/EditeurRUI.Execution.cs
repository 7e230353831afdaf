namespace MyKernel.RUI.Commun
{
    /// <summary>
    /// Whether the program runs within an application already executing (which then holds the preferences).
    /// </summary>
    public static partial class EditeurRUI
    {
        /// <summary>
        /// False for a program started on its own: it then makes its own preference store (MyPage's start reads it).
        /// </summary>
        public static bool AppEnCoursExecution { get; set; }
    }
}
