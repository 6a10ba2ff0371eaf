using System.Windows;

// Generic.xaml of this assembly holds the default style of OperationControl.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
