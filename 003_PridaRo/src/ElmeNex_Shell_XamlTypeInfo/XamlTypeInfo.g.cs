using Microsoft.UI.Xaml.Markup;

namespace PridaRo.ElmeNex_Shell_XamlTypeInfo;

/// <summary>
/// The Explorer host's type table. Its XAML (App.xaml, Dialogs/dlgZipBombAlert.xaml) names only
/// WinUI's own controls, so every lookup is handed on to WinUI's provider, as the compiler-generated
/// table does for the types it does not declare itself.
/// </summary>
public sealed partial class XamlMetaDataProvider : IXamlMetadataProvider
{
    private readonly global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider controls = new();

    public IXamlType GetXamlType(global::System.Type type) => controls.GetXamlType(type);

    public IXamlType GetXamlType(string fullName) => controls.GetXamlType(fullName);

    public XmlnsDefinition[] GetXmlnsDefinitions() => controls.GetXmlnsDefinitions();
}
