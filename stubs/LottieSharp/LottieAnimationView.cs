// Stand-in for LottieSharp's WPF animation view (LottieSharp.WPF), which no registry serves:
// an empty control that holds the animation resource it is given and plays nothing.
using System.Windows.Controls;

namespace LottieSharp.WPF
{
    public class LottieAnimationView : Control
    {
        /// <summary>Resource of the animation to show.</summary>
        public string ResourcePath { get; set; }
    }
}
