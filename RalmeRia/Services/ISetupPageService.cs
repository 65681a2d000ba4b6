/*
 * Contract for the setup page's device work: scanning for nearby devices, sending a firmware file
 * to one device, and reading its revisions, serial number, times, alarm report and parameters.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Acr.UserDialogs;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Dtos;
using RalmeRia.Helpers;
using RalmeRia.ViewModels;
using RalmeRia.ViewModels.Ble;
using static RalmeRia.Helpers.FirmwareUpdateHelper;

namespace RalmeRia.Services
{
    public interface ISetupPageService
    {
        /// <summary>
        /// The awaited result is an observable, so device view models can keep arriving after the
        /// task completes.
        /// </summary>
        Task<IObservable<BleDeviceViewModel>> SearchNearbyOptiStarsAsync();
        /// <summary>
        /// Returns the progress stream directly rather than a Task, so callers subscribe to follow
        /// the update.
        /// </summary>
        IObservable<Progress> UpdateFirmware(IBleGattDevice device, StmFile firmwareFile);
        Task<string> GetSoftwareRevision(IBleGattDevice device);
        Task<string> GetHardwareRevision(IBleGattDevice device);
        Task<string> GetSerialNumber(IBleGattDevice device);
        Task<uint> GetOperatingTime(IBleGattDevice device);
        Task<uint> GetTriggerTime(IBleGattDevice device);
        Task<AlarmReportStruct> GetAlarmReport(IBleGattDevice device);
        Task<List<SetupParameterStruct>> GetSetupParameter(IBleGattDevice device);
        Task<List<CommandValueStruct>> GetConfigurationParameter(IBleGattDevice device);
    }
}
