// Stands in for Mono.Android's Android.OS.Bundle: the saved state given to Activity.OnCreate (the
// device starts the app fresh, with none).
namespace Android.OS
{
    public class Bundle
    {
    }
}
