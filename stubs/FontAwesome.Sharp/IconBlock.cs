// Stand-in for the FontAwesome.Sharp package, which the NuGet registry here does not serve.
// A TextBlock that shows the glyph of its Icon in the Font Awesome fonts carried in webfonts/.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FontAwesome.Sharp;

public class IconBlock : TextBlock
{
    // Solid first; brand glyphs are only in the brands font, so lookups fall back to it.
    private static readonly FontFamily IconFont = new(
        new Uri("pack://application:,,,/FontAwesome.Sharp;component/"),
        "./webfonts/#Font Awesome 6 Free Solid, ./webfonts/#Font Awesome 6 Free, ./webfonts/#Font Awesome 6 Brands");

    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
        nameof(Icon), typeof(IconChar), typeof(IconBlock),
        new PropertyMetadata(default(IconChar), (d, e) => ((IconBlock)d).Text = char.ConvertFromUtf32((int)e.NewValue)));

    public IconBlock()
    {
        FontFamily = IconFont;
    }

    public IconChar Icon
    {
        get => (IconChar)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }
}
