// Stand-in for Xamarin.Forms.Platform.Android (the renderer tree): one container view per element, exported renderers and platform effects; nothing is measured, laid out or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android {
    internal static class NativeTree {
        internal sealed class Node {
            public IElementRenderer Renderer;
            public ViewGroup Container;
            public AView Control;
            public readonly Dictionary<Effect, PlatformEffect> Effects = new Dictionary<Effect, PlatformEffect>();
        }

        static readonly Dictionary<Element, Node> nodes = new Dictionary<Element, Node>();

        internal static Node Get(Element element) => element != null && nodes.TryGetValue(element, out var node) ? node : null;

        internal static void Clear() => nodes.Clear();

        internal static IEnumerable<Page> Roots() {
            var main = Application.Current?.MainPage;
            return main == null ? Enumerable.Empty<Page>() : new[] { main }.Concat(main.Navigation.ModalStack);
        }

        internal static IEnumerable<Element> Descendants(Element element) {
            foreach (var child in element.LogicalChildrenInternal.ToList()) {
                yield return child;
                foreach (var d in Descendants(child)) yield return d;
            }
        }

        // Creates what is missing for the elements in the tree, attaches and detaches effects, and drops what left the tree.
        internal static void Pass() {
            var seen = new HashSet<Element>();
            foreach (var element in Roots().SelectMany(r => new Element[] { r }.Concat(Descendants(r))).OfType<VisualElement>()) {
                if (!seen.Add(element)) continue;
                TextScreen.Guard(() => Realize(element));
            }
            foreach (var gone in nodes.Keys.Where(e => !seen.Contains(e)).ToList()) {
                var node = nodes[gone];
                nodes.Remove(gone);
                foreach (var effect in node.Effects.Keys.ToList()) TextScreen.Guard(() => Detach(node, effect));
                if (node.Renderer != null) TextScreen.Guard(() => node.Renderer.SetElement(null));
            }
        }

        static void Realize(VisualElement element) {
            if (!nodes.TryGetValue(element, out var node)) {
                node = nodes[element] = new Node();
                var rendererType = RendererFor(element.GetType());
                if (rendererType != null) {
                    node.Renderer = (IElementRenderer)Activator.CreateInstance(rendererType, Host.Context);
                    node.Container = (ViewGroup)node.Renderer;
                    node.Renderer.SetElement(element);
                    node.Control = node.Renderer.NativeControl;
                } else node.Container = new ViewGroup(Host.Context);
            }
            var effects = element.Effects.ToList();
            foreach (var effect in node.Effects.Keys.Where(e => !effects.Contains(e)).ToList()) Detach(node, effect);
            foreach (var effect in effects.OfType<RoutingEffect>().Where(e => !node.Effects.ContainsKey(e))) {
                if (!(effect.Inner is PlatformEffect inner)) continue;
                node.Effects[effect] = inner;
                effect.Element = inner.Element = element;
                inner.Container = node.Container;
                inner.Control = node.Control;
                inner.Attach();
            }
        }

        static void Detach(Node node, Effect effect) {
            var inner = node.Effects[effect];
            node.Effects.Remove(effect);
            inner.Detach();
        }

        static Type RendererFor(Type type) {
            for (; type != null; type = type.BaseType)
                if (Registrar.Renderers.TryGetValue(type, out var renderer)) return renderer;
            return null;
        }
    }
}
