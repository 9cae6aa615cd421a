/*
 * Switches the application theme by replacing one merged resource dictionary. ApplyTheme removes
 * the first merged dictionary whose source starts with "Themes/" and then adds the light or dark
 * theme. It does nothing when there is no current Application.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace PersonalToolBox.Helpers;

public static class ThemeHelper
{
    private const string ThemePrefix = "Themes/";
    private const string DarkThemePath = "Themes/DarkTheme.xaml";
    private const string LightThemePath = "Themes/LightTheme.xaml";

    /// <summary>
    /// 切换主题
    /// </summary>
    public static void ApplyTheme(string theme)
    {
        var app = Application.Current;
        if (app == null) return;

        // 移除当前主题资源字典
        var existingDict = FindThemeDictionary(app.Resources.MergedDictionaries);
        if (existingDict != null)
        {
            app.Resources.MergedDictionaries.Remove(existingDict);
        }

        // 添加新主题资源字典
        var themePath = theme == "Light" ? LightThemePath : DarkThemePath;
        var dict = new ResourceDictionary
        {
            Source = new Uri(themePath, UriKind.Relative)
        };
        app.Resources.MergedDictionaries.Add(dict);
    }

    private static ResourceDictionary? FindThemeDictionary(Collection<ResourceDictionary> dictionaries)
    {
        foreach (var dict in dictionaries)
        {
            // Dictionaries created without a Source are skipped, so they are never removed.
            if (dict.Source != null && dict.Source.OriginalString.StartsWith(ThemePrefix))
            {
                return dict;
            }
        }
        return null;
    }
}
