/*
 * Holds single shared instances of value converters so that views can reference them statically
 * instead of creating new ones. Each field's type, not its name, decides what conversion it
 * performs.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    internal static class KnownInstances
    {
        public static readonly FormuleLabelConverter ReverseDirection = new FormuleLabelConverter();

        public static readonly ChampFunctionConverter StartOffset = new ChampFunctionConverter();

        public static readonly HalfDifferenceConverter EndOffset = new HalfDifferenceConverter();

        public static readonly ChampTableNameConverter DefaultFormat = new ChampTableNameConverter();

        public static readonly ProjetItemIconConverter NoneFilter = new ProjetItemIconConverter();

        public static readonly BoolToDashArrayConverter SubtitleOption = new BoolToDashArrayConverter();

        public static readonly SyntaxeSqlToTextConverter ScaleOption = new SyntaxeSqlToTextConverter();

        public static readonly JointureIconConverter FlagOption = new JointureIconConverter();

        /// <summary>
        /// DatawarehouseModel and OperationalModel are the same converter type and differ only in
        /// IsDatawarehouse, true here and false below.
        /// </summary>
        public static readonly DatawarehouseMultiValueConverter DatawarehouseModel = new DatawarehouseMultiValueConverter
        {
            IsDatawarehouse = true
        };

        public static readonly DatawarehouseMultiValueConverter OperationalModel = new DatawarehouseMultiValueConverter
        {
            IsDatawarehouse = false
        };

        public static readonly ConnectionTypeLabelConverter ChampCategory = new ConnectionTypeLabelConverter();

        public static readonly ConnexionCloudTypeToTextConverter HighlightItemType = new ConnexionCloudTypeToTextConverter();

        public static readonly ComposeTypeVisibilityConverter ImpactItem = new ComposeTypeVisibilityConverter();
    }
}
