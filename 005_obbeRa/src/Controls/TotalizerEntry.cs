using Xamarin.Forms;

namespace obbeRa.Controls
{
    /// <summary>
    /// A totalizer reading entry: its whole text is selected on focus, so a new reading replaces the old.
    /// </summary>
    public class TotalizerEntry : Entry
    {
        public TotalizerEntry()
        {
            Focused += (sender, e) =>
            {
                CursorPosition = 0;
                SelectionLength = Text?.Length ?? 0;
            };
        }
    }
}
