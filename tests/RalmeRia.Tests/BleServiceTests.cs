/*
 * Exercises BleService and StorageService directly, without the app host. Services wires them to
 * test doubles and to the environment's Bluetooth devices, which Units and Unit describe as JSON
 * with one command service holding a kV characteristic. SearchAsync collects what the search
 * observable reports within a fixed window, and Store writes the paired record that a search
 * matches by id. The tests cover which units are listed, why a search fails, pairing and its
 * stored record, and reading and writing a characteristic over a connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using RalmeRia.Ble;
using RalmeRia.Ble.Exceptions;
using RalmeRia.Ble.Interfaces;
using RalmeRia.Services.Implementations;
using Xunit;

namespace RalmeRia.Tests
{
    public class BleServiceTests
    {
        private const string PairedFolder = "Folder_PairedDevices";
        /// <summary>
        /// Adapter JSON for a powered-on adapter with ViewPairedDevices but without
        /// ControlAdapterState.
        /// </summary>
        private const string PoweredOn = """{"status": "PoweredOn", "features": "ViewPairedDevices"}""";
        private static readonly Guid Id1 = Guid.Parse("11111111-0000-4000-8000-000000000001");
        private static readonly Guid Id2 = Guid.Parse("11111111-0000-4000-8000-000000000002");
        private static readonly Guid Id3 = Guid.Parse("11111111-0000-4000-8000-000000000003");
        private static readonly Guid Id4 = Guid.Parse("11111111-0000-4000-8000-000000000004");
        private static readonly Guid CommandServiceId = Guid.Parse("2f6e3968-0200-4994-9098-6e9245699fb3");
        private static readonly Guid KvId = Guid.Parse("2f6e3968-0201-4994-9098-6e9245699fb3");

        /// <summary>
        /// The services list is declared once, beside the units, not inside each unit.
        /// </summary>
        private static string Units(string adapter, params string[] units) =>
            $$"""
            {"adapter": {{adapter}},
             "services": [{"uuid": "{{CommandServiceId}}", "characteristics": [{"uuid": "{{KvId}}", "value": "0000a042000000000000c84201"}]}],
             "units": [{{string.Join(",", units)}}]}
            """;

        private static string Unit(string name, Guid id, bool bonded, bool acceptsPairing = true, bool connected = false) =>
            $$"""{"name": "{{name}}", "id": "{{id}}", "bonded": {{Json(bonded)}}, "acceptsPairing": {{Json(acceptsPairing)}}, "connected": {{Json(connected)}}}""";

        private static string Json(bool value) => value ? "true" : "false";

        /// <summary>
        /// Storage and BLE share one logger, one dialog double and one PermissionService, and
        /// storage files go to the environment's Documents folder.
        /// </summary>
        private static (BleService Ble, StorageService Storage) Services(TestEnvironment env)
        {
            var logger = new TestLogger();
            var dialogs = new TestDialogService();
            var permissions = new PermissionService(dialogs);
            var storage = new StorageService(logger, new TestFileService(env.DocumentsFolder), permissions);
            return (new BleService(logger, storage, dialogs, permissions), storage);
        }

        /// <summary>
        /// The search observable is cut off after 300 ms, so anything reported later is lost.
        /// Sorting by DeviceNumber fixes the result indexes, which the pairing test relies on.
        /// </summary>
        private static async Task<List<IBleGattDevice>> SearchAsync(BleService ble) =>
            (await (await ble.SearchNearbyOptiStarsAsync()).TakeUntil(Observable.Timer(TimeSpan.FromMilliseconds(300))).ToList())
            .OrderBy(x => x.DeviceNumber).ToList();

        /// <summary>
        /// Writes the record a search matches by id, in a file named by the id string.
        /// </summary>
        private static Task Store(StorageService storage, Guid id, DeviceGroup group) =>
            storage.WriteObjectToFile(new OptistarDevice(id, "stored", group), PairedFolder, id.ToString());

        [Fact]
        public async Task Search_lists_norvedex_units_once_with_their_group_while_the_adapter_holds_the_bond()
        {
            // A powered-off adapter that the app may switch on does not stop the search.
            using var env = new TestEnvironment(Units("""{"status": "PoweredOff", "features": "ControlAdapterState, ViewPairedDevices"}""",
                Unit("Norvedex 042", Id1, bonded: true),
                Unit("Norvedex 107", Id2, bonded: false),
                Unit("Norvedex 215", Id3, bonded: true, connected: true),
                Unit("Headset 8", Id4, bonded: true)));
            var (ble, storage) = Services(env);
            await Store(storage, Id1, DeviceGroup.B);
            await Store(storage, Id2, DeviceGroup.C);
            await Store(storage, Id3, DeviceGroup.A);

            var found = await SearchAsync(ble);

            // Headset 8 is left out by its name, and the number comes from the name, so 042
            // becomes 42.
            Assert.Equal(new[] { 42, 107, 215 }, found.Select(x => x.DeviceNumber));
            Assert.Equal(new[] { "OptiStar 42", "OptiStar 107", "OptiStar 215" }, found.Select(x => x.Name));
            // 107 has a stored group C but no bond, so it shows as None and without local pairing
            // data: the adapter's bond decides.
            Assert.Equal(new[] { DeviceGroup.B, DeviceGroup.None, DeviceGroup.A }, found.Select(x => x.Group));
            Assert.Equal(new[] { true, false, true }, found.Select(x => x.HasLocalPairingData));
            Assert.Equal(new[] { false, false, true }, found.Select(x => x.IsConnected));
        }

        [Theory]
        [InlineData("LocationWhenInUse", "PoweredOn", "BLE permission is missing from this device.")]
        [InlineData(null, "PoweredOff", "BLE Adapter state is not valid: PoweredOff")]
        public async Task Search_ends_with_an_error_when_permission_is_refused_or_the_adapter_is_off(string refused, string status, string message)
        {
            // The second argument names a permission the environment refuses, or null for none.
            using var env = new TestEnvironment(Units($$"""{"status": "{{status}}", "features": "ViewPairedDevices"}""",
                Unit("Norvedex 042", Id1, bonded: true)), refused);
            var (ble, _) = Services(env);

            // Both cases raise InvalidOperationException and are told apart only by the message.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => SearchAsync(ble));

            Assert.Equal(message, error.Message);
        }

        [Fact]
        public async Task Pair_stores_the_unit_and_its_group_while_a_refused_pairing_removes_it()
        {
            using var env = new TestEnvironment(Units(PoweredOn,
                Unit("Norvedex 215", Id3, bonded: false),
                Unit("Norvedex 330", Id4, bonded: false, acceptsPairing: false)));
            var (ble, storage) = Services(env);
            await Store(storage, Id4, DeviceGroup.A);
            // In the sorted result, found[0] is 215 and found[1] is 330.
            var found = await SearchAsync(ble);

            await found[0].Pair().ToTask();
            await found[0].SetGroupAsync(DeviceGroup.D);
            // 330 does not accept pairing, and its earlier stored record with group A is removed.
            await Assert.ThrowsAsync<PairingErrorException>(() => found[1].Pair().ToTask());

            var stored = await storage.ReadAllObjectsFromFolder<OptistarDevice>(PairedFolder);
            Assert.Equal(Id3, Assert.Single(stored).Id);
            Assert.False(found[1].HasLocalPairingData);
            // A new search shows the stored group D is read back from storage.
            var again = await SearchAsync(ble);
            Assert.Equal((true, DeviceGroup.D), (again[0].HasLocalPairingData, again[0].Group));
        }

        [Fact]
        public async Task Connected_unit_reads_and_writes_a_characteristic_until_all_are_disconnected()
        {
            using var env = new TestEnvironment(Units(PoweredOn, Unit("Norvedex 042", Id1, bonded: true)));
            var (ble, _) = Services(env);
            var device = (await SearchAsync(ble)).Single();
            // This value differs from the one declared in Units, so the second read shows the
            // write took effect.
            var written = Convert.FromHexString("0000a0420000000000000c8401");

            await device.Connect().ToTask();
            var characteristic = await (await device.GetServiceAsync(CommandServiceId)).GetCharacteristicAsync(KvId);
            var read = await characteristic.ReadAsync();
            var writeSucceeded = await characteristic.WriteAsync(written);
            var readAgain = await characteristic.ReadAsync();
            // Taken before disconnecting, so the unit must be listed as connected.
            var connected = await (await ble.GetConnectedDevicesAsync()).ToList();
            await ble.DisconnectFromAllDevicesAsync();

            Assert.Equal(Convert.FromHexString("0000a042000000000000c84201"), read);
            Assert.True(writeSucceeded);
            Assert.Equal(written, readAgain);
            Assert.Equal(Id1, Assert.Single(connected).Id);
            Assert.False(device.IsConnected);
        }

        [Fact]
        public async Task Connect_dropped_at_once_is_a_rejected_bond_that_removes_the_pairing()
        {
            using var env = new TestEnvironment(Units(PoweredOn, Unit("Norvedex 330", Id4, bonded: false, acceptsPairing: false)));
            var (ble, storage) = Services(env);
            await Store(storage, Id4, DeviceGroup.B);
            var device = (await SearchAsync(ble)).Single();

            // A unit that refuses pairing drops the connection; Connect reports this as a pairing
            // error and deletes the stored record with group B.
            await Assert.ThrowsAsync<PairingErrorException>(() => device.Connect().ToTask());

            Assert.Empty(await storage.ReadAllObjectsFromFolder<OptistarDevice>(PairedFolder));
            Assert.False(device.IsConnected);
        }
    }
}
