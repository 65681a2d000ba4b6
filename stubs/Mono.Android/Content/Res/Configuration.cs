// Stand-in for Mono.Android's Android.Content.Res.Configuration: the device configuration.
namespace Android.Content.Res
{
    public class Configuration
    {
    }
}
