/*
 * Image subclass that adds no members or behaviour of its own; its constructor is empty.
 */
using Xamarin.Forms;

namespace obbeRa.Controls
{
    public class AspectImage : Image
    {
        public AspectImage()
        {

        }
    }
}
