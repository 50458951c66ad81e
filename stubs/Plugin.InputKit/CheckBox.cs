// Stands in for Plugin.InputKit.Shared.Controls.CheckBox (Plugin.InputKit): a check box that a tap toggles.
using System.Windows.Input;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : StackLayout
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Default);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(CheckBox), 5f);

        public static readonly BindableProperty CheckChangedCommandProperty =
            BindableProperty.Create(nameof(CheckChangedCommand), typeof(ICommand), typeof(CheckBox));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CheckBox));

        /// <summary>
        /// This stub shows only the label and draws no box, so Color, CornerRadius, Type and
        /// BoxSizeRequest are only stored; InputKit draws the box with them.
        /// </summary>
        private readonly Label _label = new Label();

        public CheckBox()
        {
            Children.Add(_label);
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(Toggle) });
        }

        public string Text
        {
            get => _label.Text;
            set => _label.Text = value;
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public ICommand CheckChangedCommand
        {
            get => (ICommand)GetValue(CheckChangedCommandProperty);
            set => SetValue(CheckChangedCommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public CheckType Type { get; set; }

        public double BoxSizeRequest { get; set; }

        /// <summary>
        /// A tap flips the box, then runs the command with its parameter, or with the box when none is set.
        /// </summary>
        private void Toggle()
        {
            IsChecked = !IsChecked;
            CheckChangedCommand?.Execute(CommandParameter ?? this);
        }
    }

    public enum CheckType
    {
        Material,
        Custom
    }
}
