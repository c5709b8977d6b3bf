/*
 * Code-behind for a Xamarin.Forms content view whose layout is declared in XAML.
 */
using Xamarin.Forms;

namespace obbeRa.Views.ContentViews
{
  public partial class InvMgmtUnloadView : ContentView
  {
    public InvMgmtUnloadView()
    {
      // Builds the XAML-declared controls, so it must run before they are touched.
      InitializeComponent();
    }
  }
}
