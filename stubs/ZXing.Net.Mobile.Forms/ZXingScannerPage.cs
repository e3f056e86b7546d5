// Stand-in for the ZXing.Net.Mobile.Forms package: the scanner page, whose camera on the stand-in phone is a PNG file decoded with ZXing.Net.
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public event ScanResultDelegate OnScanResult;

        /// <summary>True while the camera looks for codes: from the page's appearing to its disappearing.</summary>
        public bool IsScanning { get; set; }

        /// <summary>Points the camera at the image in a PNG file; a QR code found there is reported through OnScanResult.</summary>
        public void Scan(string pngPath)
        {
            if (!IsScanning)
            {
                return;
            }

            var reader = new BarcodeReaderGeneric
            {
                Options = new DecodingOptions { PossibleFormats = new[] { BarcodeFormat.QR_CODE }, TryHarder = true }
            };
            var result = reader.Decode(PngImage.Read(pngPath));
            if (result != null)
            {
                OnScanResult?.Invoke(result);
            }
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
