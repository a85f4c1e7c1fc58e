using System;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DrateNo.Utility
{
    /// <summary>
    /// 图片字符
    /// </summary>
    public class ImageUtility
    {
        #region string2img
        /// <summary>
        /// Frees the GDI handle made by Bitmap.GetHbitmap; SetLastError lets Win32Exception report
        /// the cause.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 图片文件转字符
        /// </summary>
        /// <param name="imgFile">图片文件</param>
        /// <returns></returns>
        public string ImageToString(string imgFile)
        {
            if (!File.Exists(imgFile))
                return string.Empty;

            // File.Open with only a FileMode asks for read/write access without sharing, so the
            // file must be writable and not open elsewhere.
            Stream fs = File.Open(imgFile, FileMode.Open);
            int fileLength = 0;
            // A file of Int32.MaxValue bytes or more leaves the length at 0 and yields an empty
            // string.
            if (fs.Length < Int32.MaxValue)
                fileLength = (int)fs.Length;
            byte[] image = new byte[fileLength];
            fs.Read(image, 0, fileLength);
            fs.Close();
            return Convert.ToBase64String(image);
        }

        /// <summary>
        /// 字符转图片
        /// </summary>
        /// <param name="text">图片字符</param>
        /// <returns></returns>
        public System.Drawing.Image StringToImage(string text)
        {
            // The text must be valid Base64, as ImageToString produces; otherwise FormatException
            // is thrown.
            byte[] bitmapData = Convert.FromBase64String(text);
            System.IO.MemoryStream streamBitmap = new System.IO.MemoryStream(bitmapData);
            // GDI+ reads the image from the stream as long as the image lives, so the stream is
            // left open; a MemoryStream holds no handle and goes with the image.
            return System.Drawing.Image.FromStream(streamBitmap);
        }

        public static ImageSource ChangeBitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            // Each GetHbitmap call creates a GDI handle that must be released below, or handles
            // pile up with every conversion.
            IntPtr hBitmap = bitmap.GetHbitmap();
            ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            if (!DeleteObject(hBitmap))
            {
                throw new Win32Exception();
            }
            return wpfBitmap;
        }
        #endregion
    }
}
