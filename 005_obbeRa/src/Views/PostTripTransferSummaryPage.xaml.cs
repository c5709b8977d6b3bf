/*
 * Code-behind for a XAML page whose constructor just builds the layout defined in its markup.
 */
namespace obbeRa.Views
{
    public partial class PostTripTransferSummaryPage
    {
        public PostTripTransferSummaryPage()
        {
            InitializeComponent();
        }
    }
}
