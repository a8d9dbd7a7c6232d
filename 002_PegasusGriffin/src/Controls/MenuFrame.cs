/*
 * An empty Frame subclass that adds no behavior to Frame.
 */
using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
	public class MenuFrame : Frame
	{

	}
}
