using RalmeRia.Helpers.Behaviors;
using RalmeRia.Helpers.ValueConverters;
using Xamarin.Forms;

namespace RalmeRia.Controls
{
    internal class ApplicationDetailElectricCurrentItemControl : ApplicationDetailItemControl
    {
        public ApplicationDetailElectricCurrentItemControl()
        {
            // Both bindings follow DisplayPowerboost on the BindingContext. The save button hides
            // while it is true.
            UnitLabel.SetBinding(Label.TextColorProperty, nameof(ViewModels.ApplicationDetailElectricCurrentItemViewModel.DisplayPowerboost), BindingMode.Default, PowerboostBooleanToColorConverter.Instance);
            SaveButton.SetBinding(IsVisibleProperty, nameof(ViewModels.ApplicationDetailElectricCurrentItemViewModel.DisplayPowerboost), BindingMode.Default, InverseBoolConverter.Instance);

            // This behavior also sets UnitLabel's color on each text change, so it and the binding
            // above overwrite each other. A missing "PrimaryRed" resource throws here.
            ValueEntry.Behaviors.Add(new ValueLowHighlightBehavior {
                HighlightColor = (Color)Application.Current.Resources["PrimaryRed"],
                NormalColor = Color.Default,
                Threshold = 10,
                Label = UnitLabel
            });
        }
    }
}
