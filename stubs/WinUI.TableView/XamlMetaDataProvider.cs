// Stand-in for the XAML metadata provider the WinUI.TableView package generates (listed among the other
// providers of 002's type table). The control ships no XAML of its own, so the provider describes no types.
using Microsoft.UI.Xaml.Markup;

namespace WinUI.TableView.WinUI_TableView_XamlTypeInfo;

public sealed class XamlMetaDataProvider : IXamlMetadataProvider
{
    public IXamlType? GetXamlType(Type type) => null;
    public IXamlType? GetXamlType(string fullName) => null;
    public XmlnsDefinition[] GetXmlnsDefinitions() => Array.Empty<XmlnsDefinition>();
}
