// Stand-in for Xamarin.Forms (Xaml): entry point and public XAML interfaces; no XamlC, no IXamlTypeResolver or other services.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        static readonly Dictionary<Type, XElement> Cache = new Dictionary<Type, XElement>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            XElement root;
            lock (Cache)
                if (!Cache.TryGetValue(callingType, out root))
                {
                    using (var s = callingType.Assembly.GetManifestResourceStream(callingType.FullName + ".xaml")
                        ?? throw new InvalidOperationException("No embedded XAML for " + callingType.FullName))
                        root = XDocument.Load(s, LoadOptions.SetLineInfo).Root;
                    Cache[callingType] = root;
                }
            XamlLoader.Load(view, root, callingType);
            return view;
        }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IProvideValueTarget
    {
        object TargetObject { get; }
        object TargetProperty { get; }
    }

    /// <summary>
    /// Internal here, while Xamarin.Forms makes this interface public.
    /// </summary>
    internal interface IRootObjectProvider
    {
        object RootObject { get; }
    }

    /// <summary>
    /// Xamarin.Forms also defines Skip = 1, but only Compile exists here.
    /// </summary>
    public enum XamlCompilationOptions { Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// The option is ignored.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { }
    }
}
