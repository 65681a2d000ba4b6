/*
 * Chooses which of three templates a Xamarin.Forms list uses for each item by checking the item's
 * runtime type against electric-current and voltage view models.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using RalmeRia.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using RalmeRia.Dtos;
using RalmeRia.Services;
using RalmeRia.ViewModels.Application;

namespace RalmeRia.Selectors
{
    class ApplicationDetailDataTemplateSelector : DataTemplateSelector
    {
		public DataTemplate ElectricCurrentTemplate { get; set; }
		public DataTemplate VoltageTemplate { get; set; }
		public DataTemplate DefaultTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// Checks run in order, and null or unrecognised items fall through to DefaultTemplate,
			// which may itself be null if never set.
			if (item is ApplicationDetailElectricCurrentItemViewModel) {
				return this.ElectricCurrentTemplate;
			}

			if (item is VoltageListItemViewModel) {
				return this.VoltageTemplate;
			}
			return this.DefaultTemplate;
		}
	}
}
