using Xamarin.Forms;

namespace obbeRa.Controls
{
    /// <summary>
    /// The chat page's grid; the platform lifts it above the on-screen keyboard.
    /// </summary>
    public class KeyboardView : Grid
    {
    }
}
