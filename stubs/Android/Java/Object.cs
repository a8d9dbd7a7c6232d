// Stands in for Mono.Android's Java.Lang.Object: the base of every Android object (here of Activity).
namespace Java.Lang
{
    public class Object
    {
    }
}
