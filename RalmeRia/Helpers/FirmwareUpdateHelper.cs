using System;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Common;
using RalmeRia.Dtos;
using RalmeRia.Exceptions;

namespace RalmeRia.Helpers
{
    /// <summary>
    /// Runs a firmware update over the firmware service: each command is written to f001 and
    /// answered there, the image goes through f002. Disposing the subscription cancels the update.
    /// </summary>
    public class FirmwareUpdateHelper
    {
        public class Progress
        {
            public Progress(double value, string text)
            {
                Value = value;
                Text = text;
            }

            /// <summary>
            /// From 0 to 1.
            /// </summary>
            public double Value { get; }

            public string Text { get; }
        }

        public IObservable<Progress> Update(IBleGattDevice device, StmFile firmwareFile)
        {
            return Observable.Create<Progress>(async (observer, token) =>
            {
                var length = firmwareFile.FileContent.Length;
                observer.OnNext(new Progress(0, "Starting update"));

                await device.Connect().ToTask(token);
                var service = await device.GetServiceAsync(Guid.Parse(AppConstants.FirmwareUpdateServiceId));
                var command = await service.GetCharacteristicAsync(Guid.Parse(AppConstants.FirmwareUpdateCommand));
                var data = await service.GetCharacteristicAsync(Guid.Parse(AppConstants.FirmwareUpdateData));

                await SendCommandAsync(command, FirmwareWriteStruct.StartUpdateCmd, token);

                using (var image = new MemoryStream(firmwareFile.FileContent))
                {
                    await data.Write(image, null, true)
                        .Do(segment => observer.OnNext(new Progress((double)segment.Position / length,
                            $"Sending firmware: {segment.Position} of {length} bytes")))
                        .LastOrDefaultAsync()
                        .ToTask(token);
                }

                // The unit answers the position with the count of image bytes it received.
                var position = await SendCommandAsync(command, FirmwareWriteStruct.ReadPositionCmd, token, false);
                if (position != length)
                {
                    throw new FirmwareUpdateFailedException(position < 0 ? position : null);
                }

                observer.OnNext(new Progress(1, "Validating firmware header"));
                await SendCommandAsync(command, FirmwareWriteStruct.ValidateHeaderCmd, token);
                observer.OnNext(new Progress(1, "Validating firmware data"));
                await SendCommandAsync(command, FirmwareWriteStruct.ValidateDataCmd, token);
                observer.OnNext(new Progress(1, "Rebooting OptiStar"));
                await SendCommandAsync(command, FirmwareWriteStruct.RebootCmd, token);
            });
        }

        /// <summary>
        /// Writes the command to f001 and waits for its answer there; a non-zero answer fails,
        /// unless the answer is a value (checkResponse false).
        /// </summary>
        private static async Task<int?> SendCommandAsync(IBleGattCharacteristic command, FirmwareWriteStruct firmwareCommand,
            CancellationToken token, bool checkResponse = true)
        {
            // Listening starts before the write, so the answer cannot be missed.
            var answer = command.RegisterAndNotify()
                .Select(update => new FirmwareNotifyStruct(update.Data))
                .FirstAsync(notify => notify.CmdCode == firmwareCommand.CmdCode)
                .ToTask(token);

            if (!await command.WriteAsync(firmwareCommand.ToByteArray(), token))
            {
                throw new FirmwareUpdateFailedException(null);
            }

            var response = (await answer).CmdResp;
            if (checkResponse && response != 0)
            {
                throw new FirmwareUpdateFailedException(response);
            }

            return response;
        }
    }
}
