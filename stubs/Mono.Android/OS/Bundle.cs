// Stand-in for Mono.Android's Android.OS.Bundle: saved activity state.
namespace Android.OS
{
    public class Bundle
    {
    }
}
