// Stand-in for the XAML metadata provider the BetterBreadcrumbBar package generates (listed among the other
// providers of 002's type table). The control ships no XAML of its own, so the provider describes no types.
using Microsoft.UI.Xaml.Markup;

namespace BetterBreadcrumbBar.Control.BetterBreadcrumbBar_Control_XamlTypeInfo;

public sealed class XamlMetaDataProvider : IXamlMetadataProvider
{
    public IXamlType? GetXamlType(Type type) => null;
    public IXamlType? GetXamlType(string fullName) => null;
    public XmlnsDefinition[] GetXmlnsDefinitions() => Array.Empty<XmlnsDefinition>();
}
