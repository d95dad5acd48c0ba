// Stand-in for the MaterialDesignThemes package (not served here): PackIcon keeps its Kind but
// draws nothing, as the icon art is not part of this stand-in.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
        Menu,
        ArrowLeft,
        FormatText,
        FileMultiple,
        Folder,
        FormatFont,
        SwapHorizontal,
        Settings,
        ExitToApp,
        AlertCircle,
        CheckOutline
    }

    /// <summary>
    /// A blank placeholder that keeps the size it is given.
    /// </summary>
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon));

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }

    /// <summary>
    /// The hint text of a field, kept as an attached property.
    /// </summary>
    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty =
            DependencyProperty.RegisterAttached("Hint", typeof(object), typeof(HintAssist));

        public static object GetHint(DependencyObject element) => element.GetValue(HintProperty);

        public static void SetHint(DependencyObject element, object value) => element.SetValue(HintProperty, value);
    }
}
