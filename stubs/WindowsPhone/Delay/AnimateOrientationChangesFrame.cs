// Stand-in of the outside frame that animates orientation changes: here a plain phone frame, nothing is animated.
using Microsoft.Phone.Controls;

namespace Delay
{
    public class AnimateOrientationChangesFrame : PhoneApplicationFrame
    {
    }
}
