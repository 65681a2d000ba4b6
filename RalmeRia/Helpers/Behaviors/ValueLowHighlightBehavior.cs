using Xamarin.Forms;

namespace RalmeRia.Helpers.Behaviors
{
    /// <summary>
    /// Changes the line color whenever a criteria matches. In this case whenever the value drop below a certain
    /// threshold.
    /// </summary>
    internal class ValueLowHighlightBehavior : BehaviorBase<Entry>
    {
        public Label Label { get; set; }

        public float Threshold { get; set; } = 10;

        public Color HighlightColor { get; set; } = Color.Red;

        public Color NormalColor { get; set; } = Color.Default; // Use the native default color of the control

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }

        /// <summary>
        /// Parsing uses the current culture. Empty or non-numeric text gets NormalColor, and only a
        /// value strictly below Threshold is highlighted. With a threshold of 10, "9.5" highlights
        /// and "10" does not.
        /// </summary>
        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry) sender;

            entry.TextColor = double.TryParse(e.NewTextValue, out var enteredValue) &&
                              enteredValue < Threshold
                ? HighlightColor
                : NormalColor;

            // When a Label is set, it takes the same color as the entry.
            if (Label != null)
                Label.TextColor = entry.TextColor;
        }
    }
}
