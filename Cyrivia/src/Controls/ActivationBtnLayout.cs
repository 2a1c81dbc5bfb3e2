/*
 * A fixed 116×116 grid that stacks a white, centred label over a checkable image button, so the
 * two act as one toggle with a caption. The constructor adds the button first and the label
 * second, and the Btn and Label accessors depend on that order. Text, Command and CommandParameter
 * reach the children through property-changed callbacks. IsChecked is kept in step with the button
 * by a two-way binding instead.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Cyrivia.Controls
{
    class ActivationBtnLayout : Grid
    {
        /// <summary>
        /// Callbacks fire only when the value changes, so the default null text is never pushed to
        /// the label.
        /// </summary>
        public static BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ActivationBtnLayout), null, BindingMode.OneWay, null,
                                    (b, o, n) => ((ActivationBtnLayout)b).OnTextPropertyChanged((string)n));

        public static BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(ActivationBtnLayout), null, BindingMode.OneWay, null,
                        (b, o, n) => ((ActivationBtnLayout)b).OnIsCheckedPropertyChanged((bool)n));

        /// <summary>
        /// Each new command is forwarded to the inner button, so taps on the button run the command
        /// bound on this layout.
        /// </summary>
        public static BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ActivationBtnLayout), null, BindingMode.OneWay, null,
                                    (b, o, n) => ((ActivationBtnLayout)b).OnCommandPropertyChanged((ICommand)n));

        public static BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ActivationBtnLayout), null, BindingMode.OneWay, null,
                                    (b, o, n) => ((ActivationBtnLayout)b).OnCommandParameterPropertyChanged(n));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public ActivationBtnLayout()
        {
            VerticalOptions = LayoutOptions.Start;
            HorizontalOptions = LayoutOptions.Start;

            WidthRequest = 116;
            HeightRequest = 116;

            // The button is sized to match the grid, and Aspect.Fill stretches the on/off images
            // to the full square.
            var button = new CheckBoxImageButton()
            {
                CheckedSource = "activationBtnOn",
                UncheckedSource = "activationBtnOff",
                BackgroundColor = Color.Transparent,
                WidthRequest = 116,
                HeightRequest = 116,
                Aspect = Aspect.Fill,
            };
            // Binding with Source = this in TwoWay mode means a tap that toggles the button writes
            // IsChecked back to this layout, and setting IsChecked from outside toggles the
            // button.
            button.SetBinding(ToggleImageButton.IsCheckedProperty, new Binding { Source = this, Path = nameof(IsChecked), Mode = BindingMode.TwoWay });
            Children.Add(button);

            // InputTransparent lets taps on the caption fall through to the button underneath.
            Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true,
                TextColor = Color.White,
            });
        }

        void OnTextPropertyChanged(string newText)
        {
            Label.Text = newText;
        }

        void OnCommandPropertyChanged(ICommand newCommand)
        {
            Btn.Command = newCommand;
        }

        void OnCommandParameterPropertyChanged(object newParameter)
        {
            Btn.CommandParameter = newParameter;
        }

        void OnIsCheckedPropertyChanged(bool isChecked)
        {
        }

        /// <summary>
        /// Index 0 is the button because the constructor adds it before the label; changing that
        /// order breaks both accessors.
        /// </summary>
        CheckBoxImageButton Btn => (CheckBoxImageButton)Children[0];

        Label Label => (Label)Children[1];
    }
}
