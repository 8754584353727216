// Stands in for CATIA V5's viewer captures (INFITF): CATIA is a CAD system that can't run here.
// Nothing is rendered: a capture is a blank image in the viewer's background colour.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace INFITF
{
    public partial class Viewer
    {
        void _capture(string file)
        {
            var color = _backgroundColor ?? new object[] { 0.0, 0.0, 0.0 };
            Func<int, int> channel = i => (int)Math.Round(Convert.ToDouble(color[i]) * 255);
            using (var image = new Bitmap(320, 240))
            {
                using (var graphics = Graphics.FromImage(image))
                    graphics.Clear(Color.FromArgb(channel(0), channel(1), channel(2)));
                image.Save(file, ImageFormat.Jpeg);
            }
        }
    }
}
