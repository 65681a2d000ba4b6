/*
 * Exposes one value row's icon, label, value, unit, error state, error text and save command as
 * bindable properties. All of them are made by the shared Create helper. Only Value binds two-way,
 * so an edit made in the row flows back to the bound source.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Controls
{
    /// <summary>
    /// One editable value row; its inner views bind to the properties below.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationDetailItemControl : ContentView
    {
        public static readonly BindableProperty IconNameProperty = Create<string>(nameof(IconName));
        public static readonly BindableProperty LabelTextProperty = Create<string>(nameof(LabelText));
        /// <summary>
        /// TwoWay is the only mode here that differs from the helper's OneWay default, so text
        /// entered in the row writes back to the bound property.
        /// </summary>
        public static readonly BindableProperty ValueProperty = Create<string>(nameof(Value), BindingMode.TwoWay);
        public static readonly BindableProperty UnitStringProperty = Create<string>(nameof(UnitString));
        public static readonly BindableProperty IsValueInvalidProperty = Create<bool>(nameof(IsValueInvalid));
        public static readonly BindableProperty ErrorTextProperty = Create<string>(nameof(ErrorText));
        public static readonly BindableProperty SaveCommandProperty = Create<ICommand>(nameof(SaveCommand));

        public ApplicationDetailItemControl()
        {
            InitializeComponent();
        }

        public string IconName { get => (string)GetValue(IconNameProperty); set => SetValue(IconNameProperty, value); }
        public string LabelText { get => (string)GetValue(LabelTextProperty); set => SetValue(LabelTextProperty, value); }
        public string Value { get => (string)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string UnitString { get => (string)GetValue(UnitStringProperty); set => SetValue(UnitStringProperty, value); }
        public bool IsValueInvalid { get => (bool)GetValue(IsValueInvalidProperty); set => SetValue(IsValueInvalidProperty, value); }
        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
        public ICommand SaveCommand { get => (ICommand)GetValue(SaveCommandProperty); set => SetValue(SaveCommandProperty, value); }

        /// <summary>
        /// The control is registered as owner and default(T) is the default value. That gives null
        /// for the strings and the command, and false for IsValueInvalid, so a row starts out not
        /// marked invalid.
        /// </summary>
        private static BindableProperty Create<T>(string name, BindingMode mode = BindingMode.OneWay) =>
            BindableProperty.Create(name, typeof(T), typeof(ApplicationDetailItemControl), default(T), mode);
    }
}
