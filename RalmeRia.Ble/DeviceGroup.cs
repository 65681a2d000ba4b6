/*
 * Group a device is assigned to, with None as the default value.
 */
namespace RalmeRia.Ble
{
    public enum DeviceGroup
    {
        None,
        A,
        B,
        C,
        D
    }
}
