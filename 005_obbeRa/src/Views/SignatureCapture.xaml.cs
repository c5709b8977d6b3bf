/*
 * Gives a signature pad a faint, aspect-fitted watermark image behind the strokes, and allows
 * landscape rotation only while the page is on screen.
 */
namespace obbeRa.Views {
    
    public partial class SignatureCapture : Xamarin.Forms.ContentPage {
        
        private readonly Prism.Events.IEventAggregator eventAggregator;
        
        public SignatureCapture(Prism.Events.IEventAggregator eventAggregator) {
            this.eventAggregator = eventAggregator;
            // This must run before the watermark setup, because signaturePad is created from the
            // page markup and is null until then.
            this.InitializeComponent();
            Xamarin.Forms.ImageSource imageSource = Xamarin.Forms.ImageSource.FromFile("watermark.png");
            this.signaturePad.BackgroundImage = imageSource;
            this.signaturePad.BackgroundImageAspect = Xamarin.Forms.Aspect.AspectFit;
            this.signaturePad.BackgroundImageOpacity = .15;
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            App.SetAllowLandscape(true);
        }
        
        /// <summary>
        /// Switching landscape off again here keeps other pages portrait-only after this page is
        /// left.
        /// </summary>
        protected override void OnDisappearing() {
            App.SetAllowLandscape(false);
            base.OnDisappearing();
        }
    }
}
