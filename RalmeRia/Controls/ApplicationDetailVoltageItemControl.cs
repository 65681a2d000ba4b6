/*
 * Extends ApplicationDetailItemControl with two bindable flags, both false by default, and
 * re-raises the entry's text changes from the row itself. Of the two flags, only
 * IsValueAccentDisplayed affects this class, by colouring the entry; SupportsPowerboost is just
 * stored.
 */
using System;
using RalmeRia.Helpers.ValueConverters;
using Xamarin.Forms;

namespace RalmeRia.Controls
{
    /// <summary>
    /// The kV row: ValueChanged passes on each change of the entry's text, and the value is drawn
    /// in the power-boost colour while IsValueAccentDisplayed is set.
    /// </summary>
    internal class ApplicationDetailVoltageItemControl : ApplicationDetailItemControl
    {
        public static readonly BindableProperty SupportsPowerboostProperty =
            BindableProperty.Create(nameof(SupportsPowerboost), typeof(bool), typeof(ApplicationDetailVoltageItemControl), false);

        public static readonly BindableProperty IsValueAccentDisplayedProperty =
            BindableProperty.Create(nameof(IsValueAccentDisplayed), typeof(bool), typeof(ApplicationDetailVoltageItemControl), false);

        public event EventHandler<TextChangedEventArgs> ValueChanged;

        public ApplicationDetailVoltageItemControl()
        {
            // Through the shared converter, true gives Color.Red and false gives Color.Default.
            ValueEntry.SetBinding(Entry.TextColorProperty, nameof(IsValueAccentDisplayed), BindingMode.Default, PowerboostBooleanToColorConverter.Instance);
            // The sender becomes this row instead of the inner entry;
            // PowerboostValueToBoolConverter reads NewTextValue from these arguments.
            ValueEntry.TextChanged += (sender, e) => ValueChanged?.Invoke(this, e);
        }

        public bool SupportsPowerboost { get => (bool)GetValue(SupportsPowerboostProperty); set => SetValue(SupportsPowerboostProperty, value); }

        public bool IsValueAccentDisplayed { get => (bool)GetValue(IsValueAccentDisplayedProperty); set => SetValue(IsValueAccentDisplayedProperty, value); }
    }
}
