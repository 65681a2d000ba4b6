using RalmeRia.Ble.Interfaces;
using System.Reactive.Linq;
using Xamarin.Essentials;

namespace RalmeRia.Services
{
	/// <summary>
	/// Keeps the app active during long device work; RestoreDefaults undoes it afterwards.
	/// </summary>
	public interface IStayActiveService
    {
        void KeepAppActive();
        void RestoreDefaults();
    }
}
