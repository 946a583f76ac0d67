/*
 * Saves a 945×600 screenshot of the screen's top-left corner as a PNG on the desktop, under the
 * given file name.
 */
using System;
using System.Drawing;

namespace MveScreenCapture
{
    public class ScreenCapture
    {
        public static void capture(String filename)
        {
            using (Bitmap objBitmap = new Bitmap(945, 600))
            using (Graphics objGraphics = Graphics.FromImage(objBitmap))
            {
                // Copies from screen point (0,0) into the bitmap's origin.
                objGraphics.CopyFromScreen(new Point(0, 0), new Point(0, 0), objBitmap.Size);

                //ファイル名
                String file = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "/" + filename;

                objBitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
        }
    }
}
