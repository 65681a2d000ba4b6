/*
 * Holds settings as strings. The constructor only creates empty unit lists and leaves every other
 * value null until RestoreDefaults fills them from AppConstants and selects the first unit of each
 * list.
 */
using System.Collections.Generic;
using RalmeRia.Common;

namespace RalmeRia.Dtos
{
    public class NorvedexSettings
    {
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

        /// <summary>
        /// Assigns new list instances, so references to the previous lists keep their old contents;
        /// the weight choice becomes "kg" and the air choice AppConstants.NmH.
        /// </summary>
        public void RestoreDefaults()
        {
            Currency = AppConstants.Currency;
            // Numbers are stored as their ToString text, so readers must parse them back.
            PowderCostPerKilogram = AppConstants.PowdercostPerKilogram.ToString();
            InjectorInsertSleeve = AppConstants.InjectorInsertSleeveInHours.ToString();
            GunElectrodeHolder = AppConstants.GunElectrodeHolderInHours.ToString();
            GunNozzle = AppConstants.GunNozzleInHours.ToString();
            PowderHose = AppConstants.PowderHoseInHours.ToString();
            WeightUnits = new List<string> { "kg", "pound" };
            SelectedItemWeight = WeightUnits[0];
            AirUnits = new List<string> { AppConstants.NmH, "scfm" };
            SelectedItemAir = AirUnits[0];
        }
    }
}
