// Stand-in for Xamarin.Forms (Xaml): the run-time XAML loader; no x:Arguments, x:FactoryMethod, x:TypeArguments, x:Array,
// OnPlatform/OnIdiom, DynamicResource, merged dictionaries or text content in elements other than value types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Loads a XAML tree onto an existing root object in two passes. Load first creates every
    /// object outside template bodies and registers its x:Name in the root's name scope. It then
    /// copies named objects into matching fields of the calling type, and only after that builds,
    /// applying resources, attributes, property elements and content so that each object is
    /// complete before its parent receives it. A template body is deferred into LoadTemplate and
    /// later built by a nested loader whose outer link lets x:Reference reach enclosing scopes.
    /// Markup extensions are parsed from attribute text and evaluated against the chain of objects
    /// under construction, which also serves StaticResource lookups and the TargetType of styles
    /// and triggers. Resolved types are cached in a static table under a lock, and Guard turns
    /// other exceptions into LoadException with the XML line.
    /// </summary>
    internal sealed class XamlLoader
    {
        const string XF = "http://xamarin.com/schemas/2014/forms", X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        readonly object root;
        readonly Assembly asm;
        readonly XamlLoader outer;
        readonly NameScope scope = new NameScope();
        readonly Dictionary<XElement, object> created = new Dictionary<XElement, object>();
        readonly HashSet<XAttribute> used = new HashSet<XAttribute>();

        sealed class Chain { public object O; public Chain Next; }   // the objects being built, innermost first

        sealed class Markup { public string Name; public List<KeyValuePair<string, object>> Args = new List<KeyValuePair<string, object>>(); }

        sealed class Services : IServiceProvider, IProvideValueTarget, IRootObjectProvider
        {
            public object TargetObject { get; set; }
            public object TargetProperty { get; set; }
            public object RootObject { get; set; }
            /// <summary>
            /// Only IProvideValueTarget and IRootObjectProvider are served here; the Xamarin.Forms
            /// service provider also offers services such as IXamlTypeResolver, which gives null in
            /// this stub.
            /// </summary>
            public object GetService(Type t) => t.IsInstanceOfType(this) ? this : null;
        }

        /// <summary>
        /// Failures surface as this private exception, whereas Xamarin.Forms reports XAML errors as
        /// XamlParseException.
        /// </summary>
        sealed class LoadException : Exception { public LoadException(string m, Exception inner = null) : base(m, inner) { } }

        XamlLoader(object root, Assembly asm, XamlLoader outer) { this.root = root; this.asm = asm; this.outer = outer; }

        internal static void Load(object view, XElement xroot, Type callingType)
        {
            var l = new XamlLoader(view, callingType.Assembly, null);
            NameScope.SetNameScope((BindableObject)view, l.scope);
            l.created[xroot] = view;
            l.Register(xroot, view);
            foreach (var c in xroot.Elements()) l.Create(c);
            foreach (var kv in l.created)   // as XamlC does: fields are set before any property is applied
                if (kv.Key.Attribute(XName.Get("Name", X)) is XAttribute n && callingType.GetField(n.Value, All | BindingFlags.Instance) is FieldInfo f && f.FieldType.IsInstanceOfType(kv.Value))
                    f.SetValue(view, kv.Value);
            l.Build(xroot, null);
        }

        object Instantiate(XElement body, Chain ch)
        {
            var l = new XamlLoader(root, asm, this);
            l.Create(body);
            if (l.created.TryGetValue(body, out var o) && o is BindableObject bo && NameScope.GetNameScope(bo) == null) NameScope.SetNameScope(bo, l.scope);   // a view with its own XAML keeps its scope
            return l.Build(body, ch);
        }

        // Pass 1: create every object outside template bodies and register its x:Name.
        void Create(XElement e)
        {
            if (!IsProp(e) && !IsBuiltin(e))
            {
                var t = TypeOf(e, e.Name.NamespaceName, e.Name.LocalName, false) ?? TypeOf(e, e.Name.NamespaceName, e.Name.LocalName + "Extension");
                var o = !e.HasElements && !string.IsNullOrWhiteSpace(e.Value) && (t.IsValueType || t == typeof(string))
                    ? Guard(e, () => TypeConversion.ConvertTo(e.Value, t)) : New(t, e);
                created[e] = o;
                Register(e, o);
                if (o is ElementTemplate && HasContent(e)) return;
            }
            foreach (var c in e.Elements()) Create(c);
        }

        void Register(XElement e, object o)
        {
            var name = (string)e.Attribute(XName.Get("Name", X));
            if (name != null) scope.Register(name, o);
        }

        object New(Type t, XElement e)
        {
            if (t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null) return Guard(e, () => Activator.CreateInstance(t));
            foreach (var ci in t.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var ps = ci.GetParameters();
                // Parameters are matched to attributes by their own names, ignoring case, while
                // Xamarin.Forms matches them through a Parameter attribute on each constructor
                // parameter.
                var args = ps.Select(p => e.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals(p.Name, StringComparison.OrdinalIgnoreCase))).ToArray();
                if (args.Any(a => a == null)) continue;
                used.UnionWith(args);
                return Guard(e, () => ci.Invoke(ps.Select((p, i) => Conv(args[i].Value, p.ParameterType, e, null)).ToArray()));
            }
            throw Fail(e, "no usable constructor for " + t);
        }

        // Pass 2: apply resources, attributes, property elements and content; the object is complete before its parent gets it.
        object Build(XElement e, Chain ch)
        {
            if (IsBuiltin(e))
                return Eval(e.Name.NamespaceName, e.Name.LocalName,
                    e.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => new KeyValuePair<string, object>(a.Name.LocalName, a.Value)).ToList(), e, ch);
            var o = created[e];
            if (o is ElementTemplate tpl && HasContent(e))
            {
                var body = e.Elements().First(c => !IsProp(c));
                tpl.LoadTemplate = () => Instantiate(body, ch);
                return o;
            }
            if (o == null || o is string || o.GetType().IsValueType) return o;
            var me = new Chain { O = o, Next = ch };
            var props = e.Elements().Where(IsProp).OrderBy(p => !p.Name.LocalName.EndsWith(".Resources")).ToList();
            foreach (var p in props.TakeWhile(p => p.Name.LocalName.EndsWith(".Resources"))) Property(p, o, me);
            var attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.NamespaceName != X && a.Name.Namespace != XNamespace.Xml && !used.Contains(a));
            foreach (var a in o is Setter ? attrs.OrderBy(a => a.Name.LocalName != "Property") : attrs) Guard(a, () => Attribute(a, o, me));
            foreach (var p in props.SkipWhile(p => p.Name.LocalName.EndsWith(".Resources"))) Property(p, o, me);
            var content = e.Elements().Where(c => !IsProp(c)).ToList();
            var cp = o is ResourceDictionary ? null : ContentProperty(o.GetType());
            if (content.Count > 0 && cp != null) Guard(e, () => Elements(o, null, cp, content, me, e));
            else foreach (var c in content) { var v = Build(c, me); Guard(c, () => AddTo(o, v, Key(c))); }
            if (o is Setter s && s.Value is string sv && s.Property != null)
            {
                var (host, name) = BpOwner(e.Attribute("Property").Value, e, ch);
                s.Value = Guard(e, () => Conv(sv, BpType(s.Property, host, name), e, ch));
            }
            return o;
        }

        void Attribute(XAttribute a, object o, Chain me)
        {
            var (attached, name) = Member(o, a.Parent, a.Name.NamespaceName == "" ? XF : a.Name.NamespaceName, a.Name.LocalName);
            Set(o, attached, name, Value(a.Value, a.Parent, me), a, me);
        }

        void Property(XElement p, object o, Chain me)
        {
            var (attached, name) = Member(o, p, p.Name.NamespaceName, p.Name.LocalName);
            if (!p.HasElements) { if (!string.IsNullOrWhiteSpace(p.Value)) Guard(p, () => Set(o, attached, name, p.Value, p, me)); }
            else Guard(p, () => Elements(o, attached, name, p.Elements().ToList(), me, p));
        }

        (Type, string) Member(object o, XElement at, string ns, string local)
        {
            int dot = local.LastIndexOf('.');
            if (dot < 0) return (null, local);
            var owner = TypeOf(at, ns, local.Substring(0, dot));
            return (owner.IsInstanceOfType(o) ? null : owner, local.Substring(dot + 1));
        }

        void Elements(object o, Type attached, string name, List<XElement> els, Chain me, XObject at)
        {
            if (els.Count == 1)
            {
                var v = Build(els[0], me);
                if (Key(els[0]) == null && Fits(v, MemberType(o, attached, name))) Set(o, attached, name, v, at, me);
                else AddTo(Collection(o, name), v, Key(els[0]));
                return;
            }
            var coll = Collection(o, name);
            foreach (var c in els) { var v = Build(c, me); Guard(c, () => AddTo(coll, v, Key(c))); }
        }

        static bool Fits(object v, Type type) => v == null || v is string || v is BindingBase || v is IMarkupExtension
            || type.IsInstanceOfType(v) || v is IConvertible && (Nullable.GetUnderlyingType(type) ?? type).IsPrimitive;

        void Set(object target, Type attached, string name, object value, XObject at, Chain ch)
        {
            var host = attached ?? target.GetType();
            var bp = FindBp(host, name);
            var pi = attached == null ? FindProp(host, name) : null;
            if (bp == null && pi == null)
            {
                var ev = attached == null ? FindEvent(host, name) : null;
                if (ev == null) throw Fail(at, $"no property or event {name} on {host.Name}");
                var mi = Hierarchy(root.GetType()).Select(t => t.GetMethod((string)value, All | BindingFlags.Instance)).FirstOrDefault(m => m != null)
                    ?? throw Fail(at, $"no handler {value} on {root.GetType().Name}");
                ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, root, mi));
                return;
            }
            var type = pi?.PropertyType ?? BpType(bp, host, name);
            if (value is IMarkupExtension me) value = me.ProvideValue(new Services { TargetObject = target, TargetProperty = (object)bp ?? pi, RootObject = root });
            if (value is BindingBase b && !typeof(BindingBase).IsAssignableFrom(type))
            {
                if (bp != null) ((BindableObject)target).SetBinding(bp, b);
                else ((BindableObject)target).SetClrBinding(pi, b);
                return;
            }
            value = value is string s ? Conv(s, type, at, ch) : Coerce(value, type);
            if (bp != null && target is BindableObject bo) bo.SetValue(bp, value);
            else if (pi.CanWrite) pi.SetValue(target, value);
            else { var coll = pi.GetValue(target); foreach (var i in (IEnumerable)value) AddTo(coll, i, null); }
        }

        static object Coerce(object v, Type type)
        {
            var u = Nullable.GetUnderlyingType(type) ?? type;
            return v == null || type.IsInstanceOfType(v) || !(v is IConvertible) || !(u.IsPrimitive || u.IsEnum) ? v
                : u.IsEnum ? Enum.ToObject(u, v) : Convert.ChangeType(v, u, System.Globalization.CultureInfo.InvariantCulture);
        }

        Type MemberType(object o, Type attached, string name)
        {
            var host = attached ?? o.GetType();
            return (attached == null ? FindProp(host, name)?.PropertyType : null) ?? BpType(FindBp(host, name), host, name);
        }

        object Collection(object o, string name)
        {
            var pi = FindProp(o.GetType(), name) ?? throw new LoadException($"no collection {name} on {o.GetType().Name}");
            var c = pi.GetValue(o);
            if (c == null) pi.SetValue(o, c = Activator.CreateInstance(pi.PropertyType));
            return c;
        }

        static void AddTo(object coll, object v, string key)
        {
            if (coll is ResourceDictionary rd)
            {
                if (key != null) rd.Add(key, v);
                else rd.Add((Style)v);
            }
            else if (coll is IList l) l.Add(v);
            else (coll.GetType().GetInterfaces().Append(coll.GetType()).SelectMany(i => i.GetMethods())
                    .FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(v))
                    ?? throw new LoadException($"cannot add {v?.GetType().Name} to {coll.GetType().Name}")).Invoke(coll, new[] { v });
        }

        object Conv(string s, Type t, XObject at, Chain ch)
        {
            var scopeEl = at as XElement ?? at.Parent;
            if (t == typeof(Type)) return TypeName(s, scopeEl);
            if (t == typeof(BindableProperty))
            {
                var (host, name) = BpOwner(s, scopeEl, ch);
                return FindBp(host, name) ?? throw Fail(at, $"no bindable property {name} on {host.Name}");
            }
            return TypeConversion.ConvertTo(s, t);
        }

        // "Prop" on the Style/Trigger TargetType, or "[prefix:]Owner.Prop"
        (Type, string) BpOwner(string s, XElement scopeEl, Chain ch)
        {
            int dot = s.LastIndexOf('.');
            if (dot >= 0) return (TypeName(s.Substring(0, dot), scopeEl), s.Substring(dot + 1));
            for (var c = ch; c != null; c = c.Next)
                if (c.O.GetType().GetProperty("TargetType")?.GetValue(c.O) is Type tt) return (tt, s);
            throw Fail(scopeEl, "no TargetType for " + s);
        }

        // Values: plain text, "{}" escape, or a markup extension.
        object Value(string text, XElement scopeEl, Chain ch)
        {
            if (text.StartsWith("{}")) return text.Substring(2);
            if (!text.StartsWith("{")) return text;
            int i = 0;
            return Eval(Parse(text, ref i), scopeEl, ch);
        }

        static Markup Parse(string s, ref int i)
        {
            var m = new Markup();
            int st = ++i;
            while (!char.IsWhiteSpace(s[i]) && s[i] != '}' && s[i] != ',') i++;
            m.Name = s.Substring(st, i - st);
            while (true)
            {
                while (char.IsWhiteSpace(s[i]) || s[i] == ',') i++;
                if (s[i] == '}') { i++; return m; }
                string key = null;
                st = i;
                while (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '.' || s[i] == ':') i++;
                int end = i;
                while (char.IsWhiteSpace(s[i])) i++;
                if (s[i] == '=' && end > st) { key = s.Substring(st, end - st); i++; while (char.IsWhiteSpace(s[i])) i++; }
                else i = st;
                m.Args.Add(new KeyValuePair<string, object>(key, ReadValue(s, ref i)));
            }
        }

        static object ReadValue(string s, ref int i)
        {
            if (s[i] == '{') return Parse(s, ref i);
            char q = s[i] == '\'' || s[i] == '"' ? s[i++] : '\0';
            var sb = new StringBuilder();
            for (; q != '\0' ? s[i] != q : s[i] != ',' && s[i] != '}'; i++)
            {
                if (s[i] == '\\') i++;
                sb.Append(s[i]);
            }
            if (q == '\0') return sb.ToString().Trim();
            i++;
            return sb.ToString();
        }

        object Eval(Markup m, XElement scopeEl, Chain ch)
        {
            int c = m.Name.IndexOf(':');
            var ns = (c < 0 ? scopeEl.GetDefaultNamespace() : scopeEl.GetNamespaceOfPrefix(m.Name.Substring(0, c)))?.NamespaceName
                ?? throw Fail(scopeEl, "unknown prefix in " + m.Name);
            return Eval(ns == "" ? XF : ns, m.Name.Substring(c + 1), m.Args, scopeEl, ch);
        }

        object Eval(string ns, string name, List<KeyValuePair<string, object>> args, XElement scopeEl, Chain ch)
        {
            object Arg(object v) => v is Markup n ? Eval(n, scopeEl, ch) : v;
            string first = args.Count > 0 && (ns == X || name == "StaticResource") ? (string)Arg(args[0].Value) : null;
            if (ns == X)
                switch (name)
                {
                    case "Null": return null;
                    case "Type": return TypeName(first, scopeEl);
                    case "Static": return Static(first, scopeEl);
                    case "Reference": return Find(first) ?? throw Fail(scopeEl, "x:Reference not found: " + first);
                }
            if (ns == XF && name == "StaticResource") return Resource(first, ch, scopeEl);
            var t = TypeOf(scopeEl, ns, name + "Extension", false) ?? TypeOf(scopeEl, ns, name);
            var pos = args.Where(a => a.Key == null).Select(a => Arg(a.Value)).FirstOrDefault();
            object o;
            if (t.GetConstructor(Type.EmptyTypes) == null) o = Activator.CreateInstance(t, pos);
            else
            {
                o = Activator.CreateInstance(t);
                if (pos != null) Set(o, null, ContentProperty(t) ?? "Path", pos, scopeEl, ch);
            }
            foreach (var a in args.Where(a => a.Key != null)) Set(o, null, a.Key, Arg(a.Value), scopeEl, ch);
            return o;
        }

        object Find(string name)
        {
            for (var l = this; l != null; l = l.outer)
                if (l.scope.FindByName(name) is object o) return o;
            return null;
        }

        object Resource(string key, Chain ch, XObject at)
        {
            object v;
            for (var c = ch; c != null; c = c.Next)
                if ((c.O as ResourceDictionary ?? (c.O as VisualElement)?.Resources ?? (c.O as Application)?.Resources)?.TryGetValue(key, out v) == true) return v;
            if (Application.Current?.Resources?.TryGetValue(key, out v) == true) return v;
            throw Fail(at, "StaticResource not found: " + key);
        }

        object Static(string member, XElement scopeEl)
        {
            int dot = member.LastIndexOf('.');
            var t = TypeName(member.Substring(0, dot), scopeEl);
            var n = member.Substring(dot + 1);
            foreach (var x in Hierarchy(t))
            {
                var f = x.GetField(n, All | BindingFlags.Static);
                if (f != null) return f.GetValue(null);
                var p = x.GetProperty(n, All | BindingFlags.Static);
                if (p != null) return p.GetValue(null);
            }
            throw Fail(scopeEl, "x:Static member not found: " + member);
        }

        Type TypeName(string s, XElement scopeEl)
        {
            int c = s.IndexOf(':');
            var ns = c < 0 ? scopeEl.GetDefaultNamespace().NamespaceName : scopeEl.GetNamespaceOfPrefix(s.Substring(0, c))?.NamespaceName;
            return TypeOf(scopeEl, ns == "" ? XF : ns, s.Substring(c + 1));
        }

        // Types: x: → System; default xmlns → Xamarin.Forms; clr-namespace:N[;assembly=A] → the caller's assembly first, then A, then any loaded one.
        Type TypeOf(XObject at, string ns, string name, bool must = true)
        {
            var key = ns + "|" + name + "|" + asm.FullName;
            Type t;
            lock (Types)
                if (!Types.TryGetValue(key, out t))
                {
                    if (ns == X) t = typeof(object).Assembly.GetType("System." + name);
                    else
                    {
                        string clr = "Xamarin.Forms", an = null;
                        if (ns.StartsWith("clr-namespace:"))
                        {
                            var parts = ns.Substring(14).Split(';').Select(p => p.Trim()).ToArray();
                            clr = parts[0];
                            an = parts.FirstOrDefault(p => p.StartsWith("assembly="))?.Substring(9);
                        }
                        var asms = new List<Assembly> { asm };
                        if (an != null) try { asms.Add(Assembly.Load(new AssemblyName(an))); } catch (Exception) { }
                        asms.Add(typeof(BindableObject).Assembly);
                        asms.AddRange(AppDomain.CurrentDomain.GetAssemblies());
                        t = asms.Select(a => a.GetType(clr + "." + name)).FirstOrDefault(x => x != null);
                    }
                    Types[key] = t;
                }
            if (t == null && must) throw Fail(at, $"type {name} not found in {ns}");
            return t;
        }

        static IEnumerable<Type> Hierarchy(Type t) { for (; t != null; t = t.BaseType) yield return t; }

        static BindableProperty FindBp(Type t, string name) =>
            Hierarchy(t).Select(x => x.GetField(name + "Property", All | BindingFlags.Static)?.GetValue(null) as BindableProperty).FirstOrDefault(b => b != null);

        static PropertyInfo FindProp(Type t, string name) =>
            Hierarchy(t).Select(x => x.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)).FirstOrDefault(p => p != null);

        static EventInfo FindEvent(Type t, string name) =>
            Hierarchy(t).Select(x => x.GetEvent(name, All | BindingFlags.Instance)).FirstOrDefault(p => p != null);

        static Type BpType(BindableProperty bp, Type host, string name) =>
            bp?.GetType().GetProperty("ReturnType", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(bp) as Type
            ?? FindProp(host, name)?.PropertyType
            ?? host.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static)?.ReturnType ?? typeof(object);

        static string ContentProperty(Type t) => Hierarchy(t)
            .Select(x => x.GetCustomAttributesData().FirstOrDefault(d => d.AttributeType.Name == "ContentPropertyAttribute"))
            .Where(d => d != null).Select(d => (string)d.ConstructorArguments[0].Value).FirstOrDefault();

        static bool IsProp(XElement e) => e.Name.LocalName.Contains('.');
        static bool HasContent(XElement e) => e.Elements().Any(c => !IsProp(c));
        static string Key(XElement e) => (string)e.Attribute(XName.Get("Key", X));
        static bool IsBuiltin(XElement e) => e.Name.NamespaceName == XF && e.Name.LocalName == "StaticResource"
            || e.Name.NamespaceName == X && e.Name.LocalName is "Static" or "Reference" or "Null" or "Type";

        Exception Fail(XObject at, string msg, Exception inner = null) =>
            new LoadException($"XAML {root.GetType().FullName}, line {((IXmlLineInfo)at)?.LineNumber}: {msg}", inner);

        T Guard<T>(XObject at, Func<T> f)
        {
            try { return f(); }
            catch (Exception ex) when (!(ex is LoadException)) { throw Fail(at, (ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message, ex); }
        }

        void Guard(XObject at, Action a) => Guard(at, () => { a(); return 0; });
    }
}
