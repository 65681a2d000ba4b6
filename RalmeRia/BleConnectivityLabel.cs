/*
 * Shows a padded yellow banner with a centred label asking the user to turn on Bluetooth. Colours
 * and font size come from application resources, and the banner fades in or out whenever its
 * visibility changes.
 */
using System;
using Plugin.BluetoothLE;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace RalmeRia
{
    public class BleConnectivityLabel : StackLayout
    {
        public BleConnectivityLabel()
        {
            // Visibility is read once, at construction, from the adapter status. Only PoweredOff
            // shows the banner.
            IsVisible = CrossBleAdapter.Current.Status == AdapterStatus.PoweredOff;

            // The resource values are cast directly, so a missing key or a value of another type
            // throws here.
            BackgroundColor = (Color)Application.Current.Resources["Cm40Yellow"];
            Padding = 6;

            var label = new Label
            {
                TextColor = (Color)Application.Current.Resources["Cm40DarkBackground1"],
                FontSize = (double)Application.Current.Resources["FontSizeMedium"],
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Please turn on Bluetooth."
            };

            if (Children.Count == 0)
            {
                Children.Add(label);
            }
        }

        protected override async void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (!string.IsNullOrEmpty(propertyName))
            {
                if (propertyName == "IsVisible")
                {
                    // Fades opacity to 1 when shown or to 0 when hidden over 1500 ms. In async
                    // void, the caller cannot await the animation.
                    await this.FadeTo(this.IsVisible ? 1 : 0, 1500);
                }
            }
        }
    }
}
