/// <summary>
/// Raised by TwainMan for each scanned page.
/// </summary>
public delegate void ImageScannedEventHandler(object sender, ImageScannedEventArgs e);
