// Stands in for Mono.Android's Android.Runtime.ResourceIdManager, called by the generated Resource classes.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Android merges the resource ids of library assemblies here; this build has no
        /// library resources, so there is nothing to merge.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}
