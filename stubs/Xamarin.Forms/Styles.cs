// Stand-in for Xamarin.Forms: styles, setters, triggers and templates; no EventTrigger, behaviors, VisualStateManager, style classes or Style.Triggers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// Styles and triggers write their setters into numbered layers of a BindableObject. A Style
    /// applies its BasedOn chain before its own setters and removes them in reverse order, and each
    /// setter either binds or sets a layered value. Triggers bind each condition to a private
    /// attached property and re-evaluate when it changes, putting or taking their setters in the
    /// trigger layer with the trigger as owner. Templates build their content through LoadTemplate.
    /// </summary>
    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }

        public Type TargetType { get; }
        public bool ApplyToDerivedTypes { get; set; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void Apply(BindableObject target, int layer)
        {
            BasedOn?.Apply(target, layer);
            foreach (var s in Setters) s.Apply(target, layer, null);
        }

        internal void Unapply(BindableObject target, int layer)
        {
            foreach (var s in Setters) s.Unapply(target, layer, null);
            BasedOn?.Unapply(target, layer);
        }
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal void Apply(BindableObject target, int layer, object owner)
        {
            if (Value is BindingBase b) target.SetBindingAt(Property, layer, owner, b);
            else target.SetLayer(Property, layer, owner, Value);
        }

        internal void Unapply(BindableObject target, int layer, object owner) => target.ClearLayer(Property, layer, owner);
    }

    // A trigger is on for an element while all its conditions hold there; its setters then sit in that element's trigger layer.
    [ContentProperty(nameof(Setters))]
    public abstract class TriggerBase
    {
        readonly ConditionalWeakTable<BindableObject, object> _on = new ConditionalWeakTable<BindableObject, object>();
        internal readonly List<Condition> Conds = new List<Condition>();
        bool _attaching;

        internal TriggerBase(Type targetType) { TargetType = targetType; }

        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void Attach(BindableObject target)
        {
            _attaching = true;
            foreach (var c in Conds) c.Attach(target, this);
            _attaching = false;
            Evaluate(target);
        }

        internal void Detach(BindableObject target)
        {
            foreach (var c in Conds) c.Detach(target);
            if (_on.Remove(target)) foreach (var s in Setters) s.Unapply(target, BindableObject.TriggerLayer, this);
        }

        internal void Evaluate(BindableObject target)
        {
            if (_attaching) return;
            bool on = Conds.Count > 0 && Conds.All(c => c.IsMet(target));
            if (on == _on.TryGetValue(target, out _)) return;
            if (on) _on.Add(target, this);
            else _on.Remove(target);
            foreach (var s in Setters)
                if (on) s.Apply(target, BindableObject.TriggerLayer, this);
                else s.Unapply(target, BindableObject.TriggerLayer, this);
        }
    }

    public sealed class DataTrigger : TriggerBase
    {
        readonly BindingCondition _condition = new BindingCondition();

        public DataTrigger(Type targetType) : base(targetType) { Conds.Add(_condition); }

        public BindingBase Binding { get => _condition.Binding; set => _condition.Binding = value; }
        public object Value { get => _condition.Value; set => _condition.Value = value; }
    }

    public sealed class MultiTrigger : TriggerBase
    {
        public MultiTrigger(Type targetType) : base(targetType) { }

        public IList<Condition> Conditions => Conds;
    }

    // A condition binds a private attached property on the element and compares it with Value (text converted to the bound value's type).
    public abstract class Condition
    {
        readonly BindableProperty _bound;
        TriggerBase _trigger;

        internal Condition()
        {
            _bound = BindableProperty.CreateAttached("Bound", typeof(object), typeof(Condition), null, propertyChanged: (b, o, n) => _trigger?.Evaluate(b));
        }

        internal abstract BindingBase BindingFor(BindableObject target);
        internal abstract object Expected { get; }

        internal void Attach(BindableObject target, TriggerBase trigger)
        {
            _trigger = trigger;
            target.SetBinding(_bound, BindingFor(target));
        }

        internal void Detach(BindableObject target) => target.ClearValue(_bound);

        internal bool IsMet(BindableObject target) => Values.Matches(target.GetValue(_bound), Expected);
    }

    public sealed class BindingCondition : Condition
    {
        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override BindingBase BindingFor(BindableObject target) => Binding;
        internal override object Expected => Value;
    }

    public class ElementTemplate
    {
        internal Func<object> LoadTemplate;

        internal ElementTemplate() { }

        /// <summary>
        /// With no LoadTemplate this returns null, where Xamarin.Forms throws an
        /// InvalidOperationException.
        /// </summary>
        public object CreateContent() => LoadTemplate?.Invoke();

        internal static object Realize(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, container);
            var content = template?.CreateContent();
            if (content is BindableObject b) b.BindingContext = item;
            return content;
        }
    }

    public class DataTemplate : ElementTemplate { }

    public class ControlTemplate : ElementTemplate { }

    public abstract class DataTemplateSelector : DataTemplate
    {
        /// <summary>
        /// SelectTemplate is internal here, while in Xamarin.Forms it is public.
        /// </summary>
        internal DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container);

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }
}
