// The part of the type table the XAML compiler generates besides the tables the first commit holds
// (XamlTypeInfo.g.cs: type names; PridaRo_XamlTypeInfo.g.cs: CreateXamlType; XamlTypeInfo.Activators/StaticInitializers.g.cs:
// activators; PridaRo_XamlTypeInfo.PrefsMembers/DialogMembers.g.cs: member getters/setters): the provider App hands to the
// XAML parser, the lookups and caches, the collection adders the table names, and the type/member
// classes. Members are read from the numbered get_/set_ methods where the table holds them, else by
// reflection on the property.
#pragma warning disable 1591
using System.Reflection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;

namespace PridaRo.PridaRo_XamlTypeInfo
{
    public sealed partial class XamlMetaDataProvider : IXamlMetadataProvider
    {
        private XamlTypeInfoProvider _provider;
        private XamlTypeInfoProvider Provider => _provider ??= new XamlTypeInfoProvider();

        public IXamlType GetXamlType(global::System.Type type) => Provider.GetXamlTypeByType(type);

        public IXamlType GetXamlType(string fullName) => Provider.GetXamlTypeByName(fullName);

        public XmlnsDefinition[] GetXmlnsDefinitions() => new XmlnsDefinition[0];
    }

    internal delegate object Activator();
    internal delegate void StaticInitializer();
    internal delegate void AddToCollection(object instance, object item);
    internal delegate void AddToDictionary(object instance, object key, object item);
    internal delegate object CreateFromStringMethod(string args);
    internal delegate object BoxInstanceMethod(object instance);

    internal partial class XamlTypeInfoProvider
    {
        private string[] _typeNameTable;
        private global::System.Type[] _typeTable;
        private readonly Dictionary<string, IXamlType> _xamlTypeCacheByName = new();
        private readonly Dictionary<global::System.Type, IXamlType> _xamlTypeCacheByType = new();
        private readonly Dictionary<string, IXamlMember> _xamlMembers = new();
        private readonly IXamlMetadataProvider[] _otherProviders = { new global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider() };

        public IXamlType GetXamlTypeByType(global::System.Type type)
        {
            lock (_xamlTypeCacheByType)
            {
                if (_xamlTypeCacheByType.TryGetValue(type, out IXamlType xamlType)) return xamlType;
                int typeIndex = LookupTypeIndexByType(type);
                if (typeIndex != -1) xamlType = CreateXamlType(typeIndex);
                return Cache(xamlType, () => _otherProviders.Select(p => p.GetXamlType(type)).FirstOrDefault(t => t != null));
            }
        }

        public IXamlType GetXamlTypeByName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName)) return null;
            lock (_xamlTypeCacheByType)
            {
                if (_xamlTypeCacheByName.TryGetValue(typeName, out IXamlType xamlType)) return xamlType;
                int typeIndex = LookupTypeIndexByName(typeName);
                if (typeIndex != -1) xamlType = CreateXamlType(typeIndex);
                return Cache(xamlType, () => _otherProviders.Select(p => p.GetXamlType(typeName)).FirstOrDefault(t => t != null));
            }
        }

        // A type the table only lists as a stub (a return type, not a local type) is taken from WinUI's
        // own provider when that one can build it, as the generated table does.
        private IXamlType Cache(IXamlType xamlType, Func<IXamlType> other)
        {
            if (xamlType == null || xamlType is XamlUserType { IsReturnTypeStub: true, IsLocalType: false })
            {
                IXamlType libXamlType = other();
                if (libXamlType != null && (libXamlType.IsConstructible || xamlType == null)) xamlType = libXamlType;
            }
            if (xamlType != null)
            {
                _xamlTypeCacheByName[xamlType.FullName] = xamlType;
                _xamlTypeCacheByType[xamlType.UnderlyingType] = xamlType;
            }
            return xamlType;
        }

        public IXamlMember GetMemberByLongName(string longMemberName)
        {
            if (string.IsNullOrEmpty(longMemberName)) return null;
            lock (_xamlMembers)
            {
                if (!_xamlMembers.TryGetValue(longMemberName, out IXamlMember xamlMember))
                {
                    xamlMember = CreateXamlMember(longMemberName);
                    if (xamlMember != null) _xamlMembers.Add(longMemberName, xamlMember);
                }
                return xamlMember;
            }
        }

        private IXamlMember CreateXamlMember(string longMemberName)
        {
            int dot = longMemberName.LastIndexOf('.');
            if (dot <= 0 || GetXamlTypeByName(longMemberName.Substring(0, dot)) is not { UnderlyingType: { } owner }) return null;
            string name = longMemberName.Substring(dot + 1);
            const BindingFlags statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            PropertyInfo property = owner.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | statics);
            XamlMember xamlMember;
            if (property != null)
            {
                string suffix = "_" + owner.Name + "_" + name;
                MethodInfo Numbered(string prefix) => typeof(XamlTypeInfoProvider).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name.StartsWith(prefix) && m.Name.EndsWith(suffix));
                xamlMember = new XamlMember(this, name, property.PropertyType)
                {
                    Getter = Numbered("get_") is { } getter ? getter.CreateDelegate<Getter>(this) : property.CanRead ? property.GetValue : null,
                    Setter = Numbered("set_") is { } setter ? setter.CreateDelegate<Setter>(this) : property.CanWrite ? property.SetValue : null,
                };
            }
            // An attached property (AdminPolicyBehavior.PreferenceKey): its static Get/Set pair.
            else if (owner.GetMethod("Get" + name, statics) is { } get && get.GetParameters().Length == 1)
            {
                MethodInfo set = owner.GetMethod("Set" + name, statics);
                xamlMember = new XamlMember(this, name, get.ReturnType)
                {
                    Getter = instance => get.Invoke(null, [instance]),
                    Setter = set == null ? null : (instance, value) => set.Invoke(null, [instance, value]),
                };
                xamlMember.SetIsAttachable(get.GetParameters()[0].ParameterType);
            }
            else return null;
            Type dependencyProperty = owner.GetField(name + "Property", statics)?.FieldType ?? owner.GetProperty(name + "Property", statics)?.PropertyType;
            if (dependencyProperty == typeof(DependencyProperty)) xamlMember.SetIsDependencyProperty();
            if (xamlMember.Setter == null) xamlMember.SetIsReadOnly();
            return xamlMember;
        }

        private static void Add<T>(object instance, object item) => ((ICollection<T>)instance).Add((T)item);
        private void VectorAdd_226_IList(object instance, object item) => Add<global::Microsoft.UI.Xaml.Controls.MenuBarItem>(instance, item);
        private void VectorAdd_228_IList(object instance, object item) => Add<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItemBase>(instance, item);
        private void MapAdd_231_XamlControlsResources(object instance, object key, object item) => ((IDictionary<object, object>)instance).Add(key, item);
    }

    internal class XamlSystemBaseType : IXamlType
    {
        private readonly string _fullName;
        private readonly global::System.Type _underlyingType;

        public XamlSystemBaseType(string fullName, global::System.Type underlyingType)
        {
            _fullName = fullName;
            _underlyingType = underlyingType;
        }

        public string FullName => _fullName;
        public global::System.Type UnderlyingType => _underlyingType;
        public virtual IXamlType BaseType => throw new NotImplementedException();
        public virtual IXamlMember ContentProperty => throw new NotImplementedException();
        public virtual IXamlMember GetMember(string name) => throw new NotImplementedException();
        public virtual bool IsArray => throw new NotImplementedException();
        public virtual bool IsCollection => throw new NotImplementedException();
        public virtual bool IsConstructible => throw new NotImplementedException();
        public virtual bool IsDictionary => throw new NotImplementedException();
        public virtual bool IsMarkupExtension => throw new NotImplementedException();
        public virtual bool IsBindable => throw new NotImplementedException();
        public virtual bool IsReturnTypeStub => throw new NotImplementedException();
        public virtual bool IsLocalType => throw new NotImplementedException();
        public virtual IXamlType ItemType => throw new NotImplementedException();
        public virtual IXamlType KeyType => throw new NotImplementedException();
        public virtual IXamlType BoxedType => throw new NotImplementedException();
        public virtual object ActivateInstance() => throw new NotImplementedException();
        public virtual void AddToMap(object instance, object key, object item) => throw new NotImplementedException();
        public virtual void AddToVector(object instance, object item) => throw new NotImplementedException();
        public virtual void RunInitializer() => throw new NotImplementedException();
        public virtual object CreateFromString(string input) => throw new NotImplementedException();
    }

    internal class XamlUserType : XamlSystemBaseType
    {
        private readonly XamlTypeInfoProvider _provider;
        private readonly IXamlType _baseType;
        private IXamlType _boxedType;
        private bool _isBindable, _isReturnTypeStub, _isLocalType;
        private string _contentPropertyName;
        private readonly Dictionary<string, string> _memberNames = new();
        private Dictionary<string, object> _enumValues;

        public XamlUserType(XamlTypeInfoProvider provider, string fullName, global::System.Type fullType, IXamlType baseType)
            : base(fullName, fullType)
        {
            _provider = provider;
            _baseType = baseType;
        }

        public Activator Activator { get; set; }
        public StaticInitializer StaticInitializer { get; set; }
        public AddToCollection CollectionAdd { get; set; }
        public AddToDictionary DictionaryAdd { get; set; }
        public CreateFromStringMethod CreateFromStringMethod { get; set; }
        public BoxInstanceMethod BoxInstance { get; set; }

        public override IXamlType BaseType => _baseType;
        public override bool IsArray => false;
        public override bool IsCollection => CollectionAdd != null;
        public override bool IsConstructible => Activator != null;
        public override bool IsDictionary => DictionaryAdd != null;
        public override bool IsMarkupExtension => false;
        public override bool IsBindable => _isBindable;
        public override bool IsReturnTypeStub => _isReturnTypeStub;
        public override bool IsLocalType => _isLocalType;
        public override IXamlType ItemType => null;
        public override IXamlType KeyType => null;
        public override IXamlType BoxedType => _boxedType;
        public override IXamlMember ContentProperty => _provider.GetMemberByLongName(_contentPropertyName);

        public override IXamlMember GetMember(string name) =>
            _memberNames.TryGetValue(name, out string longName) ? _provider.GetMemberByLongName(longName) : null;

        public override object ActivateInstance() => Activator();
        public override void AddToMap(object instance, object key, object item) => DictionaryAdd(instance, key, item);
        public override void AddToVector(object instance, object item) => CollectionAdd(instance, item);
        public override void RunInitializer() => StaticInitializer();

        public override object CreateFromString(string input)
        {
            if (BoxedType != null) return BoxInstance(BoxedType.CreateFromString(input));
            if (CreateFromStringMethod != null) return CreateFromStringMethod(input);
            if (_enumValues != null)
            {
                // Flags are written "A, B"; each part is a value name (any case) or a number.
                long value = 0;
                foreach (string part in input.Split(',').Select(p => p.Trim()))
                {
                    object named = _enumValues.FirstOrDefault(e => string.Equals(e.Key, part, StringComparison.OrdinalIgnoreCase)).Value;
                    if (named != null) value |= Convert.ToInt64(named);
                    else if (long.TryParse(part, out long number)) value |= number;
                    else throw new ArgumentException(input, FullName);
                }
                return Enum.ToObject(UnderlyingType, value);
            }
            throw new ArgumentException(input, FullName);
        }

        public void SetContentPropertyName(string contentPropertyName) => _contentPropertyName = contentPropertyName;
        public void SetIsBindable() => _isBindable = true;
        public void SetIsReturnTypeStub() => _isReturnTypeStub = true;
        public void SetIsLocalType() => _isLocalType = true;
        public void SetBoxedType(IXamlType boxedType) => _boxedType = boxedType;
        public void AddMemberName(string shortName) => _memberNames[shortName] = FullName + "." + shortName;
        public void AddEnumValue(string name, object value) => (_enumValues ??= new())[name] = value;
        public object BoxType<T>(object instance) where T : struct => new T?((T)instance);
    }

    internal delegate object Getter(object instance);
    internal delegate void Setter(object instance, object value);

    internal class XamlMember : IXamlMember
    {
        private readonly XamlTypeInfoProvider _provider;
        private readonly global::System.Type _type;
        private global::System.Type _targetType;
        private bool _isAttachable, _isDependencyProperty, _isReadOnly;

        public XamlMember(XamlTypeInfoProvider provider, string name, global::System.Type type)
        {
            _provider = provider;
            Name = name;
            _type = type;
        }

        public string Name { get; }
        public Getter Getter { get; set; }
        public Setter Setter { get; set; }
        public void SetIsAttachable(global::System.Type targetType)
        {
            _isAttachable = true;
            _targetType = targetType;
        }
        public void SetIsDependencyProperty() => _isDependencyProperty = true;
        public void SetIsReadOnly() => _isReadOnly = true;

        public IXamlType TargetType => _targetType == null ? null : _provider.GetXamlTypeByType(_targetType);
        public IXamlType Type => _provider.GetXamlTypeByType(_type);
        public bool IsAttachable => _isAttachable;
        public bool IsDependencyProperty => _isDependencyProperty;
        public bool IsReadOnly => _isReadOnly;
        public object GetValue(object instance) => Getter != null ? Getter(instance) : throw new InvalidOperationException("GetValue");
        public void SetValue(object instance, object value)
        {
            if (Setter == null) throw new InvalidOperationException("SetValue");
            Setter(instance, value);
        }
    }
}
