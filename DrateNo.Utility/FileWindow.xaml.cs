/*
 * Lets the user choose a file path for an import or an export. IsOpen picks either an open or a
 * save dialog and sets the title, and FileType picks the file filter. The caller reads FileName
 * and Canel after the window closes. Canel starts true and becomes false only when the confirm
 * button passes its check. The help button writes a text file describing the expected columns,
 * then opens it.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using TMessageBox = System.Windows.MessageBox;
using ELLADOR.Data;


namespace DrateNo.Utility
{
    /// <summary>
    /// FileWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FileWindow : Window
    {
        /// <summary>
        /// NULL is the default and gets the .xls filter. Only 商品控件的导入导出 gets the .txt filter and
        /// has a help file.
        /// </summary>
        public enum EnumFileType
        {
            NULL,
            商品控件的导入导出,
        }

        public FileWindow()
        {
            InitializeComponent();

            InitEvent();
        }


        public string FileName { get { return this.textBoxFile.Text; } }
        /// <summary>
        /// Read by the caller after closing: true means the window was dismissed without
        /// confirming.
        /// </summary>
        public bool Canel { get { return this.canel; } set { this.canel = value; } }
        public EnumFileType FileType { set { this.fileType = value; } }
        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                this.isOpen = value;
                Title = isOpen ? "导入数据" : "导出数据";
            }
        }

        public void Init()
        {
        }

        void InitEvent()
        {
            buttonBrowser.Click += (ss, ee) => SelectFile();
            buttonSave.Click += (ss, ee) => SaveFile();
            buttonHelp.Click += (ss, ee) => SaveHelpFile();
        }

        void SelectFile()
        {
            if (IsOpen)
                Open();
            else
                Save();
        }

        /// <summary>
        /// An import needs a file that exists. An export accepts any text, even an empty path, and
        /// closes straight away.
        /// </summary>
        void SaveFile()
        {
            if (IsOpen)
            {
                if (!File.Exists(textBoxFile.Text))
                {
                    MessageWindow.Show("文件不存在");
                    return;
                }
            }

            // Cleared before Close so the caller can see that the choice was confirmed.
            this.canel = false;
            Close();
        }

        void Open()
        {
            using (System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog())
            {
                switch (fileType)
                {
                    case EnumFileType.商品控件的导入导出:
                        fd.Filter = "(*.txt)|*.txt";
                        break;
                    default:
                        fd.Filter = "(*.xls)|*.xls";
                        break;
                }

                // If the dialog is cancelled, the text box keeps its earlier path.
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    textBoxFile.Text = fd.FileName;
            }
        }

        void Save()
        {
            using (System.Windows.Forms.SaveFileDialog sd = new System.Windows.Forms.SaveFileDialog())
            {
                switch (fileType)
                {
                    case EnumFileType.商品控件的导入导出:
                        sd.Filter = "(*.txt)|*.txt";
                        break;
                    default:
                        sd.Filter = "(*.xls)|*.xls";
                        break;
                }

                if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    textBoxFile.Text = sd.FileName;
            }
        }

        void SaveHelpFile()
        {
            if (!Directory.Exists(DbDefine.helpDir))
                Directory.CreateDirectory(DbDefine.helpDir);

            switch (fileType)
            {
                case EnumFileType.商品控件的导入导出:
                    // The path is built by plain concatenation, so the file lands inside helpDir
                    // only if helpDir ends with a path separator.
                    string file = DbDefine.helpDir + EnumFileType.商品控件的导入导出.ToString() + ".txt";
                    // The file is rewritten on every click. Its first line gives the column order,
                    // and its second gives the order of the lookup keys: Id, then code, then
                    // barcode.
                    File.WriteAllText(file, "商品Id,编码,条形码,价格,数量,备注\r\n优先使用'商品Id,如果Id<0或为空则使用'编码',如果'编码'也为空则使用'条形码'", Encoding.UTF8);
                    System.Diagnostics.Process.Start(file);
                    break;
                default:
                    break;
            }
        }
        #region var
        bool canel = true;
        EnumFileType fileType = EnumFileType.NULL;
        /// <summary>
        /// Setting this field does not change Title; only the IsOpen setter does.
        /// </summary>
        bool isOpen = true;
        #endregion
    }
}
