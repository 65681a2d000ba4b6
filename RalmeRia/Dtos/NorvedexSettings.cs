using System.Collections.Generic;

namespace RalmeRia.Dtos
{
    public class NorvedexSettings
    {
        /// <summary>
        /// Only the unit lists are created here. Every string stays null until RestoreDefaults
        /// runs.
        /// </summary>
        public NorvedexSettings ()
        {
            WeightUnits = new List<string> ();
            AirUnits = new List<string>();
        }

        public List<string> AirUnits { get; set; }

        public List<string> WeightUnits { get; set; }

        public string PowderCostPerKilogram { get; set; }

        public string Currency { get; set; }

        public string SelectedItemWeight { get; set; }

        public string SelectedItemAir { get; set; }

        public string InjectorInsertSleeve { get; set; }

        public string GunElectrodeHolder { get; set; }

        public string GunNozzle { get; set; }

        public string PowderHose { get; set; }

        public void RestoreDefaults()
        {
            Currency = "CHF";
            // Numbers are kept as culture-formatted strings, so decimal 10 becomes "10".
            PowderCostPerKilogram = new decimal(10).ToString();
            InjectorInsertSleeve = 0.ToString();
            GunElectrodeHolder = 0.ToString();
            GunNozzle = 0.ToString();
            PowderHose = 0.ToString();
            // The lists are replaced, not cleared, so references taken earlier keep the old
            // contents.
            WeightUnits = new List<string> { "kg", "pound" };
            // The selections are taken after the lists are rebuilt so they always name a list
            // entry: "kg" and "Nm³/h".
            SelectedItemWeight = WeightUnits[0];
            AirUnits = new List<string> { "Nm³/h", "scfm" };
            SelectedItemAir = AirUnits[0];
        }
    }
}
