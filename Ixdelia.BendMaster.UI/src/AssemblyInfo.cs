using System.Windows;

// Themes/Generic.xaml holds the default style of InputTestBox (and the plain control templates).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
