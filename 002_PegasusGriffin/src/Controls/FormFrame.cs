/*
 * Subclass of Frame that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
    public class FormFrame : Frame
    {
        public FormFrame()
        {
        }
    }
}
