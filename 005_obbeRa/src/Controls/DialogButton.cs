/*
 * Button subclass that adds no members or behaviour; its constructor is empty.
 */
using Xamarin.Forms;

namespace obbeRa.Controls
{
    public class DialogButton : Button
    {
        public DialogButton()
        {
           
        }
    }
}
