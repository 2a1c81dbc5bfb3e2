// Stand-in for Xamarin.Forms: effects and the renderer/effect registrar the platform fills from export attributes; attaching platform effects is left to the platform.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    /// <summary>
    /// A RoutingEffect resolves its platform effect once, by id from the Registrar table, and keeps
    /// null when no type is exported for that id.
    /// </summary>
    public abstract class Effect
    {
        public Element Element { get; internal set; }
    }

    public class RoutingEffect : Effect
    {
        internal readonly string EffectId;
        Effect _inner;
        bool _resolved;

        protected RoutingEffect(string effectId) { EffectId = effectId; }

        // The exported platform effect for this id, created on first use; null when none is exported.
        internal Effect Inner
        {
            get
            {
                if (!_resolved && Registrar.Effects.TryGetValue(EffectId, out var type)) _inner = (Effect)Activator.CreateInstance(type);
                _resolved = true;
                return _inner;
            }
        }
    }

    internal static class Registrar
    {
        public static readonly Dictionary<Type, Type> Renderers = new Dictionary<Type, Type>();
        public static readonly Dictionary<string, Type> Effects = new Dictionary<string, Type>();
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { HandlerType = handler; TargetType = target; }

        internal Type HandlerType { get; }
        internal Type TargetType { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportEffectAttribute : Attribute
    {
        public ExportEffectAttribute(Type effectType, string uniqueName) { Type = effectType; Id = uniqueName; }

        internal Type Type { get; }
        internal string Id { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResolutionGroupNameAttribute : Attribute
    {
        public ResolutionGroupNameAttribute(string name) { ShortName = name; }

        internal string ShortName { get; }
    }
}
