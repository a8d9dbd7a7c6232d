// Stands in for Xamarin.Forms.Maps' Map (the maps package is not served here).
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A map view: keeps its pins and the region it was last moved to.
    /// </summary>
    public class Map : View
    {
        public bool IsShowingUser { get; set; }

        public IList<Pin> Pins { get; } = new List<Pin>();

        /// <summary>
        /// The region given to the last <see cref="MoveToRegion"/>; null before the first.
        /// </summary>
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }
}
