using System.CodeDom.Compiler;
using Microsoft.UI.Xaml.Markup;
using PridaRo.PridaRo_XamlTypeInfo;

namespace PridaRo;

/// <summary>
/// App's side the XAML compiler would generate from App.xaml: InitializeComponent and the type
/// table the XAML parser asks for.
/// </summary>
public partial class App : IXamlMetadataProvider
{
    [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
    private bool _contentLoaded;
    private XamlMetaDataProvider _appProvider;

    [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public void InitializeComponent()
    {
        if (_contentLoaded)
            return;

        _contentLoaded = true;

        global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///App.xaml");
        global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator);
    }

    private XamlMetaDataProvider AppProvider => _appProvider ??= new XamlMetaDataProvider();

    public IXamlType GetXamlType(global::System.Type type) => AppProvider.GetXamlType(type);

    public IXamlType GetXamlType(string fullName) => AppProvider.GetXamlType(fullName);

    public XmlnsDefinition[] GetXmlnsDefinitions() => AppProvider.GetXmlnsDefinitions();
}
