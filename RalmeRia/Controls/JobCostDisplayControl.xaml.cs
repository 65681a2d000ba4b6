/*
 * Exposes a job's title, duration, powder amount, cost and busy flag as one-way bindable
 * properties. The three figures are strings, so callers format them, for example with UnitHelper,
 * before binding.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalmeRia.Controls
{
    /// <summary>
    /// A titled block with a job's duration, powder amount and cost; a spinner shows while IsBusy.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobCostDisplayControl : ContentView
    {
        public static readonly BindableProperty TitleProperty = Create<string>(nameof(Title));
        public static readonly BindableProperty JobDurationProperty = Create<string>(nameof(JobDuration));
        public static readonly BindableProperty JobCostProperty = Create<string>(nameof(JobCost));
        public static readonly BindableProperty JobPowderAmountProperty = Create<string>(nameof(JobPowderAmount));
        public static readonly BindableProperty IsBusyProperty = Create<bool>(nameof(IsBusy));

        public JobCostDisplayControl()
        {
            InitializeComponent();
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string JobDuration { get => (string)GetValue(JobDurationProperty); set => SetValue(JobDurationProperty, value); }
        public string JobCost { get => (string)GetValue(JobCostProperty); set => SetValue(JobCostProperty, value); }
        public string JobPowderAmount { get => (string)GetValue(JobPowderAmountProperty); set => SetValue(JobPowderAmountProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }

        /// <summary>
        /// No mode is passed, so BindableProperty.Create's OneWay default applies. Defaults are
        /// null for the strings and false for IsBusy, so the spinner starts hidden.
        /// </summary>
        private static BindableProperty Create<T>(string name) =>
            BindableProperty.Create(name, typeof(T), typeof(JobCostDisplayControl), default(T));
    }
}
