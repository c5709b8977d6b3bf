/*
 * Popup view code-behind on a Prism popup base; constructing it loads its XAML-declared layout.
 */
namespace obbeRa.Views.Popups
{
    public partial class FilterCustomerAssetListPopup: XCT.Popups.Prism.PrismPopup
    {
        public FilterCustomerAssetListPopup()
        {
            InitializeComponent();
        }
    }
}
