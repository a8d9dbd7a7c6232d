// Stands in for Mono.Android's Android.Content.Context, the base of Activity that renderers are made with.
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
    }
}
