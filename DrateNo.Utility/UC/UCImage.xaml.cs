/*
 * Image picker control. The button lets the user choose a local image, and setting ImageFile shows
 * a preview and derives a timestamped upload name. A right-click passes the current path to
 * NetUtility.RemoveFile and clears the image. UpdateImage uploads the file under a directory named
 * after the configured Id.
 */
using System;
using System.Windows;
using CControl = System.Windows.Controls.Control;
using System.Windows.Controls;
using DrateNo.Utility.IO;
using System.Windows.Input;
using System.IO;
using DrateNo.Utility.Net;
using ELLADOR.Data.Table;
using ELLADOR.Data;

namespace DrateNo.Utility.UC
{
    /// <summary>
    /// UCImage.xaml 的交互逻辑
    /// </summary>
    public partial class UCImage : UserControl
    {
        public UCImage()
        {
            InitializeComponent();

            InitEvent();
        }

        void InitEvent()
        {
            buttonImage.Click += (ss, ee) => ImageFile = FileTools.GetFile(true, ".jpg", ".bmp", ".png",".gif");
            image1.MouseRightButtonUp+=(ss,ee)=>RemoveImg(ee);
        }

        void RemoveImg(MouseButtonEventArgs ee)
        {
            NetUtility.RemoveFile(imageFile);
            ImageFile = string.Empty;
        }

        public void UpdateImage(string remoteDirectoryName)
        {
            // Nothing is uploaded when the path is empty or the file is missing.
            if (!File.Exists(imageFile))
                return;

            NetUtility.SaveFile(imageFile, SysConfig.SysConfigParams.Id + @"\" + remoteDirectoryName, UploadFileName);
        }

        public string ImageFile 
        {
            get { return imageFile; }
            set 
            {
                imageFile = value;

                if(string.IsNullOrEmpty(value))
                    image1.Source = null;
                else
                {
                    // new Uri needs an absolute path; a relative one throws UriFormatException.
                    image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(value));
                    // A 14-digit local timestamp is prefixed to the file name. Clearing ImageFile
                    // does not reset this name, so the previous one remains.
                    uploadFileName = DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetFileName(value);
                }
            }
        }

        public string UploadFileName { get { return uploadFileName; } }

        #region Var
        string imageFile = string.Empty;
        string uploadFileName = string.Empty;
        #endregion
    }
}
