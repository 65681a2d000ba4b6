/*
 * Extends the application detail item with a powerboost flag. The constructor uses converters to
 * tie the unit label color and the save button visibility to that flag, and attaches a behavior to
 * the value entry that marks low numbers. That behavior also writes UnitLabel's color on every
 * text change.
 */
using RalmeRia.Helpers.Behaviors;
using RalmeRia.Helpers.ValueConverters;
using Xamarin.Forms;

namespace RalmeRia.Controls
{
    internal class ApplicationDetailElectricCurrentItemControl : ApplicationDetailItemControl
    {
        public static readonly BindableProperty DisplayPowerboostProperty =
            BindableProperty.Create(nameof(DisplayPowerboost), typeof(bool), typeof(ApplicationDetailElectricCurrentItemControl), false);

        public bool DisplayPowerboost { get => (bool)GetValue(DisplayPowerboostProperty); set => SetValue(DisplayPowerboostProperty, value); }

        public ApplicationDetailElectricCurrentItemControl()
        {
            // Both bindings follow DisplayPowerboost of this control. The save button hides
            // while it is true.
            UnitLabel.SetBinding(Label.TextColorProperty, nameof(DisplayPowerboost), BindingMode.Default, PowerboostBooleanToColorConverter.Instance);
            SaveButton.SetBinding(IsVisibleProperty, nameof(DisplayPowerboost), BindingMode.Default, InverseBoolConverter.Instance);

            // Text that parses below 10 gets the PrimaryRed resource, which must exist in
            // Application.Current.Resources or the lookup throws.
            ValueEntry.Behaviors.Add(new ValueLowHighlightBehavior {
                HighlightColor = (Color)Application.Current.Resources["PrimaryRed"],
                NormalColor = Color.Default,
                Threshold = 10,
                Label = UnitLabel
            });
        }
    }
}
