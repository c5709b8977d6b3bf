// Stand-in for ZXing.Net.Mobile.Forms' scanner page and view: a scanner with no camera that reports each result handed to it while it scans.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
        public bool? TryHarder { get; set; }
        public bool? AutoRotate { get; set; }
        public bool? UseFrontCameraIfAvailable { get; set; }
        public int DelayBetweenAnalyzingFrames { get; set; } = 150;
        public int DelayBetweenContinuousScans { get; set; } = 1000;
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create("IsScanning", typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create("IsTorchOn", typeof(bool), typeof(ZXingScannerView), false);

        public event Action<Result> OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();
        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }
        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }
        /// <summary>
        /// No torch is reported here, so ToggleTorch always leaves IsTorchOn false; the real view
        /// reports the device's flash and toggles it.
        /// </summary>
        public bool HasTorch => false;

        /// <summary>
        /// Does nothing here, whereas the real view asks the camera to focus.
        /// </summary>
        public void AutoFocus()
        {
        }

        public void ToggleTorch()
        {
            IsTorchOn = HasTorch && !IsTorchOn;
        }

        public void RaiseScanResult(Result result)
        {
            var formats = Options.PossibleFormats;
            if (IsScanning && result != null && (formats == null || formats.Count == 0 || formats.Contains(result.BarcodeFormat)))
            {
                OnScanResult?.Invoke(result);
            }
        }
    }

    public class ZXingScannerPage : ContentPage
    {
        private readonly ZXingScannerView scanner;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            scanner = new ZXingScannerView { Options = options ?? new MobileBarcodeScanningOptions() };
            scanner.OnScanResult += result => OnScanResult?.Invoke(result);
            var grid = new Grid { Children = { scanner } };
            if (customOverlay != null)
            {
                grid.Children.Add(customOverlay);
            }
            Content = grid;
        }

        public event Action<Result> OnScanResult;

        public bool DefaultOverlayShowFlashButton { get; set; }
        public bool IsScanning { get => scanner.IsScanning; set => scanner.IsScanning = value; }
        public bool IsTorchOn => scanner.IsTorchOn;
        public bool HasTorch => scanner.HasTorch;

        public void AutoFocus()
        {
            scanner.AutoFocus();
        }

        public void ToggleTorch()
        {
            scanner.ToggleTorch();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
