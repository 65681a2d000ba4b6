/*
 * Wraps an observable collection of chart points that starts empty rather than null, so points can
 * be added right after construction.
 */
using System.Collections.ObjectModel;

namespace RalmeRia.Dtos
{
    public class ChartDataViewModel
    {
        public ChartDataViewModel()
        {
            Collection=new ObservableCollection<ChartDataModel>();
        }

        public ObservableCollection<ChartDataModel> Collection { get; set; }
    }
}
