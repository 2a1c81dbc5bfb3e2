/*
 * Markup extension that returns a binding to the Text of a private Display object, made fresh for
 * each use. Display binds the Temp path, and the Unit path if set, on the target element's
 * BindingContext. Whenever either changes, it rebuilds Text: it converts to Fahrenheit when the
 * unit equals TempMode.Fahrenheit, then applies Format.
 */
using System;
using Cyrivia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyrivia.Common
{
    public class TemperatureDisplayExtension : IMarkupExtension<BindingBase>
    {
        public string Temp { get; set; }

        public string Unit { get; set; }

        public bool IsDelta { get; set; }

        public string Format { get; set; } = "{0:0.#}°";

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetObject;
            return new Binding { Path = nameof(Display.Text), Source = new Display(this, target) };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        // Follows both paths on the target's BindingContext and formats °C or °F.
        class Display : BindableObject
        {
            static readonly BindableProperty TempProperty = BindableProperty.Create("Temp", typeof(object), typeof(Display), null,
                propertyChanged: (b, o, n) => ((Display)b).Update());

            static readonly BindableProperty UnitProperty = BindableProperty.Create("Unit", typeof(object), typeof(Display), null,
                propertyChanged: (b, o, n) => ((Display)b).Update());

            public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Display), null);

            readonly TemperatureDisplayExtension _extension;

            public string Text => (string)GetValue(TextProperty);

            public Display(TemperatureDisplayExtension extension, object target)
            {
                _extension = extension;
                // Because the path goes through BindingContext, a new context on the target
                // re-reads the temperature without reapplying the extension.
                SetBinding(TempProperty, new Binding { Path = "BindingContext." + extension.Temp, Source = target });
                // Without a Unit path the unit stays null and the value is shown as given.
                if (extension.Unit != null)
                    SetBinding(UnitProperty, new Binding { Path = "BindingContext." + extension.Unit, Source = target });
            }

            void Update()
            {
                object temp = GetValue(TempProperty);
                double value = temp == null ? 0 : Convert.ToDouble(temp);
                // Example: 20 becomes 20 * 9 / 5 + 32 = 68 as a reading, but 20 * 1.8 = 36 as a
                // difference.
                if (Equals(GetValue(UnitProperty), TempMode.Fahrenheit))
                    value = _extension.IsDelta ? value * 1.8 : value * 9 / 5 + 32;
                // A null temperature gives null text, not "0°". The default Format shows 68 as
                // "68°" and 21.5 as "21.5°".
                SetValue(TextProperty, temp == null ? null : string.Format(_extension.Format, value));
            }
        }
    }
}
