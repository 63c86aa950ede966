/*
 * Splash window that loads its image from a URL and falls back to a relative logo.png if the
 * download fails or has not completed within five seconds. A flag set on successful download keeps
 * the timeout from replacing an image that already arrived. Each download outcome and the timeout
 * itself stop the timer.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Posh.App;
using Serilog;
using Serilog.Context;

namespace Posh.App;

public partial class PoshSplashScreenWindow : Window
{
    private readonly ILogger log = Logging.ForContext(nameof(PoshSplashScreenWindow));
    private bool _imageLoaded = false;
    private readonly DispatcherTimer _timeoutTimer;

    public PoshSplashScreenWindow(Uri url)
    {
        InitializeComponent();
        // Set a timer for the image loading timeout

        _timeoutTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(5)
        };
        _timeoutTimer.Tick += TimeoutTimer_Tick;
        _timeoutTimer.Start();
        // If setting up the bitmap throws, the default image is shown at once; the timeout timer
        // is still running and sets the default image again after five seconds.
        try
        {
            LogContext.PushProperty("ImageUrl", url);
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = url;
            bitmap.DownloadFailed += Bitmap_DownloadFailed;
            bitmap.DownloadCompleted += Bitmap_DownloadCompleted;
            bitmap.EndInit();
            SplashImage.Source = bitmap;
        }
        catch
        {
            SetDefaultImage();
        }
    }

    private void Bitmap_DownloadFailed(object? sender, System.Windows.Media.ExceptionEventArgs e)
    {
        if (!_imageLoaded)
        {
            log.Warning("Failed to load splash screen image: " + e.ErrorException.Message);
            SetDefaultImage();
        }

        _timeoutTimer.Stop();
    }

    private void Bitmap_DownloadCompleted(object? sender, EventArgs e)
    {
        _imageLoaded = true;
        _timeoutTimer.Stop();
        log.Debug("Splash screen image loaded successfully.");
    }
    private void TimeoutTimer_Tick(object? sender, EventArgs e)
    {
        // If image hasn't loaded after timeout, fall back to default
        if (!_imageLoaded)
        {
            SetDefaultImage();
        }
        _timeoutTimer.Stop();
    }

    private void SetDefaultImage()
    {
        // Set default image
        BitmapImage defaultBitmap = new BitmapImage(new Uri("../../logo.png", UriKind.RelativeOrAbsolute));
        SplashImage.Source = defaultBitmap;

    }

    public void UpdateStatus(string message)
    {
        StatusLabel.Content = message;
    }

    /// <summary>
    /// Hides Window.Close so a call from any thread runs on the window's dispatcher; it applies
    /// only when called through a PoshSplashScreenWindow reference.
    /// </summary>
    public new void Close()
    {
        this.Dispatcher.Invoke(() =>
        {
            base.Close();
        });
    }
}
