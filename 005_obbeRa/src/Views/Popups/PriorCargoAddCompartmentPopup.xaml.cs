/*
 * Code-behind for a popup view whose constructor only loads its XAML-defined layout.
 */
using XCT.Popups.Prism;

#nullable enable
namespace obbeRa.Views.Popups
{
    public partial class PriorCargoAddCompartmentPopup : PrismPopup
    {
        public PriorCargoAddCompartmentPopup()
        {
            InitializeComponent();
        }
    }
}
