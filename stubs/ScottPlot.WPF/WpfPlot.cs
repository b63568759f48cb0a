// Stand-in for the WpfPlot control of the ScottPlot.WPF package, which NuGet does not serve here.
// It holds a Plot, draws it into the element on Refresh and carries the UserInputProcessor that
// MainWindow turns on and off; written from MainWindow's calls.
using SkiaSharp;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ScottPlot.WPF
{
    public class WpfPlot : FrameworkElement, IPlotControl
    {
        public Plot Plot { get; private set; }
        public IMultiplot Multiplot { get; set; }
        public IPlotMenu? Menu { get; set; }
        public GRContext? GRContext => null;
        public float DisplayScale { get; set; } = 1;
        public Interactivity.UserInputProcessor UserInputProcessor { get; }

        public WpfPlot()
        {
            Plot = new Plot();
            Multiplot = new Multiplot(Plot);
            UserInputProcessor = new Interactivity.UserInputProcessor(this);
        }

        /// <summary>
        /// Draws Plot into the element at its current size.
        /// </summary>
        public void Refresh()
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var area = new System.Windows.Rect(0, 0, ActualWidth, ActualHeight);
            // A transparent fill lets the element receive the mouse where nothing is drawn.
            drawingContext.DrawRectangle(System.Windows.Media.Brushes.Transparent, null, area);
            if ((int)ActualWidth < 1 || (int)ActualHeight < 1)
            {
                return;
            }

            byte[] png = Plot.GetImage((int)ActualWidth, (int)ActualHeight).GetImageBytes(ImageFormat.Png, 100);
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(png);
            bitmap.EndInit();
            drawingContext.DrawImage(bitmap, area);
        }

        public void Reset()
        {
            Reset(new Plot());
        }

        public void Reset(Plot plot)
        {
            Plot = plot;
            Multiplot = new Multiplot(plot);
            Refresh();
        }

        public void ShowContextMenu(Pixel position)
        {
        }

        public float DetectDisplayScale()
        {
            return DisplayScale;
        }

        public void SetCursor(Cursor cursor)
        {
        }
    }
}
