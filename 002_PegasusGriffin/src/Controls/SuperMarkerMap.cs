using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace Pegasus.Griffin.Controls
{
    /// <summary>
    /// A Map that also carries a settable list of SuperMarkerPin items, which stays null until it
    /// is assigned.
    /// </summary>
    public class SuperMarkerMap : Map
    {
        public List<SuperMarkerPin> CustomPins { get; set; }
    }
}
