using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PCRPrepare
{
    /// <summary>
    /// Drawing helpers of the report and set-up pages.
    /// </summary>
    public static class UITool
    {
        /// <summary>
        /// The lowest bottom edge among the canvas's children (their top plus their measured height).
        /// </summary>
        public static double GetBottomOfCanvasElement(Canvas canvas)
        {
            double bottom = 0;
            foreach (UIElement element in canvas.Children)
            {
                double top = Canvas.GetTop(element);
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                bottom = Math.Max(bottom, (double.IsNaN(top) ? 0 : top) + element.DesiredSize.Height);
            }
            return bottom;
        }

        /// <summary>
        /// A PNG picture of the element at its set (or laid-out) size.
        /// </summary>
        public static ImageSource WriteToPng(FrameworkElement element)
        {
            double width = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
            double height = double.IsNaN(element.Height) ? element.ActualHeight : element.Height;
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Max(1, width), (int)Math.Max(1, height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            BitmapImage png = new BitmapImage();
            png.BeginInit();
            png.CacheOption = BitmapCacheOption.OnLoad;
            png.StreamSource = stream;
            png.EndInit();
            png.Freeze();
            return png;
        }

        public static List<T> GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            return BZoneRDPage.GetChildObjects<T>(obj);
        }

        /// <summary>
        /// The cell of a data grid row and column, bringing the row into view when it has no container yet.
        /// </summary>
        public static DataGridCell GetCell(DataGrid grid, int row, int column)
        {
            DataGridRow gridRow = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(row);
            if (gridRow == null)
            {
                grid.ScrollIntoView(grid.Items[row]);
                grid.UpdateLayout();
                gridRow = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(row);
            }
            DataGridCellsPresenter presenter = GetChildObjects<DataGridCellsPresenter>(gridRow).First();
            return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
        }
    }
}
