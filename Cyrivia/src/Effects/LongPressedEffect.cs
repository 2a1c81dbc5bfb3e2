/*
 * Routing effect resolved as Effects.LongPressedEffect, together with attached Command and
 * CommandParameter properties that a view carries alongside the effect. ExecuteCommand reads both
 * properties from the element it is given. It runs the command with that parameter only when a
 * command is set and CanExecute accepts the parameter.
 */
using System.Windows.Input;

using Xamarin.Forms;

namespace Cyrivia.Effects
{
    public class LongPressedEffect : RoutingEffect
    {
        /// <summary>
        /// Attached to the view, not to the effect instance, so one effect type serves any number
        /// of views with different commands.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), null, BindingMode.OneWay, null, null, null, null, null);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(LongPressedEffect), null, BindingMode.OneWay, null, null, null, null, null);

        public LongPressedEffect() : base($"Effects.{nameof(LongPressedEffect)}")
        {
        }

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        public static object GetCommandParameter(BindableObject view)
        {
            return view.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(BindableObject view, object value)
        {
            view.SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// With no command set this returns quietly; the parameter may be null and is passed to
        /// CanExecute and Execute unchanged.
        /// </summary>
        public void ExecuteCommand(Element element)
        {
            var command = GetCommand(element);

            if (command != null && command.CanExecute(GetCommandParameter(element)))
            {
                var parameter = GetCommandParameter(element);
                command?.Execute(parameter);
            }
        }
    }
}
