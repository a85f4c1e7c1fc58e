/*
 * Reads and writes configuration objects as files. The two UserConfig methods use one XML file per
 * user, named after the user id, in appConfigDir. LoadConfig and the general SaveConfig take any
 * type and a path, and can use either binary or XML format. LoadConfig first makes sure the
 * application folders exist. It then tries binary, falls back to XML, and finally falls back to a
 * new instance of the requested type, so a missing or unreadable file still gives the caller an
 * object. Saves write UTF-8 XML indented with tabs, or raw binary bytes.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Diagnostics;

namespace DrateNo.Utility.Configuration
{
    /// <summary>
	/// The utility class that serialize/deserialize objects.
	/// </summary>
	public sealed class ConfigSerializer
    {
        /// <summary>
        /// Reads "&lt;appConfigDir&gt;&lt;userId&gt;.xml", for example "&lt;appConfigDir&gt;42.xml"
        /// for user 42. A missing file or bad XML gives a default UserConfig rather than an
        /// exception.
        /// </summary>
        public static UserConfig LoadUserConfig(long userId)
        {
            UserConfig userConfigEx = null;
            XmlSerializer serializer = new XmlSerializer(typeof(UserConfig));
            FileStream stream = null;
            try
            {
                // The path is built by plain concatenation, so appConfigDir must already end with
                // a directory separator.
                stream = new FileStream(ELLADOR.Data.DbDefine.appConfigDir + userId.ToString() + ".xml", FileMode.Open, FileAccess.Read, FileShare.Read);
                userConfigEx = (UserConfig)serializer.Deserialize(stream);
                stream.Dispose();
            }
            catch (System.Exception)
            {
                // The stream is still null here when the FileStream constructor itself threw, for
                // example because the file does not exist.
                if (stream != null)
                    stream.Dispose();
                userConfigEx = new UserConfig();
            }
            return userConfigEx;
        }
        /// <summary>
        /// FileMode.Create replaces any existing file. The method returns true whenever it
        /// finishes, and I/O or serialization errors reach the caller as exceptions rather than as
        /// false.
        /// </summary>
        public static bool SaveConfig(UserConfig userConfigEx, long userId)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(UserConfig));
            Stream stream = null;
            stream = new FileStream(ELLADOR.Data.DbDefine.appConfigDir + userId.ToString() + ".xml", FileMode.Create);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            settings.IndentChars = "\t";
            XmlWriter writer = XmlWriter.Create(stream, settings);
            serializer.Serialize(writer, userConfigEx);
            // The writer is flushed and closed before the underlying stream so that its buffered
            // XML reaches the file.
            writer.Flush();
            writer.Close();
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
            return true;
        }
        /// <summary>
        /// 载入配置.
        /// </summary>
        /// <param name="t">The type of config.</param>
        /// <param name="file">Filename to load.</param>
        /// <param name="binaryFormatter">是否使用二进制格式</param>
        /// <returns>If succeed, return the config object, else return a new instance of the type.</returns>
        public static object LoadConfig(Type t, string file, bool binaryFormatter = true)
        {
            Debug.Assert(t != null, file);
            // Creates the application folders before any read. Folder errors are reported there
            // and do not stop the load.
            InitVar();
            object config=null;
            // A missing file returns a new instance built from the type's parameterless
            // constructor, and no deserialization is tried.
            if (!File.Exists(file)) return t.Assembly.CreateInstance(t.FullName);
            config = null;
            if (binaryFormatter)
            {
                byte[] serializedObject = File.ReadAllBytes(file);
                MemoryStream memStream = new MemoryStream(serializedObject);
                try
                {
                    BinaryFormatter bFormatter = new BinaryFormatter();
                    config = bFormatter.Deserialize(memStream);
                    memStream.Dispose();
                    return config;
                }
                catch
                {
                    memStream.Dispose();
                    // When binary deserialization fails, the XML branch below runs instead. A file
                    // saved with binaryFormatter false therefore still loads when this method is
                    // called with the default true.
                    binaryFormatter = false;
                }
            }
            if (!binaryFormatter)
            {
                XmlSerializer serializer = new XmlSerializer(t);
                FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
                try
                {
                    config = serializer.Deserialize(stream);
                    stream.Dispose();
                }
                catch
                {
                    stream.Dispose();
                    // When the XML is also unreadable, the caller gets a fresh default instance
                    // instead of an exception.
                    return t.Assembly.CreateInstance(t.FullName);
                }
            }
            // Reached only through the XML branch, because a successful binary load returns
            // earlier.
            return config;
        }

        /// <summary>
        /// 保存配置.
        /// </summary>
        /// <param name="config">The config object to save.</param>
        /// <param name="file">Filename to save.</param>
        /// <param name="binaryFormatter">是否使用二进制格式</param>
        /// <returns>If succeed, return true.</returns>
        public static bool SaveConfig(object config, string file, bool binaryFormatter = true)
        {
            // The object is serialized into memory first and the bytes are written in one call. A
            // serialization error therefore throws before the existing file is touched.
            if (binaryFormatter)
            {
                BinaryFormatter bFormatter = new BinaryFormatter();
                MemoryStream memStream = new MemoryStream();
                bFormatter.Serialize(memStream, config);
                File.WriteAllBytes(file, memStream.ToArray());
                memStream.Dispose();
            }
            else
            {
                // The serializer is built from the object's runtime type, so config must not be
                // null here.
                XmlSerializer serializer = new XmlSerializer(config.GetType());
                Stream stream = null;
                stream = new FileStream(file, FileMode.Create);

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.UTF8;
                settings.Indent = true;
                settings.IndentChars = "\t";

                XmlWriter writer = XmlWriter.Create(stream, settings);
                serializer.Serialize(writer, config);
                writer.Flush();
                writer.Close();

                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
            return true;
        }
        /// <summary>
        /// 初始化目录
        /// </summary>
        private static void InitVar()
        {
            try
            {
                string[] dirPaths = { ELLADOR.Data.DbDefine.extensionDir, ELLADOR.Data.DbDefine.printDir, ELLADOR.Data.DbDefine.appConfigDir, ELLADOR.Data.DbDefine.logDir, ELLADOR.Data.DbDefine.langDir };
                CreateDirectory(dirPaths);
                // The data subfolders are built by concatenating onto dataDir, so dataDir must end
                // with a separator.
                dirPaths = new string[] {
                    ELLADOR.Data.DbDefine.dataDir,
                    ELLADOR.Data.DbDefine.dataDir + "GroupS",
                    ELLADOR.Data.DbDefine.dataDir + "ProductS",
                    ELLADOR.Data.DbDefine.dataDir + "WeiBaoS",
                    ELLADOR.Data.DbDefine.dataDir + "ItDbS"
                };
                CreateDirectory(dirPaths);

            }
            catch (Exception ex)
            {
                MessageWindow.Show("权限不足." + ex.Message);
            }
        }
        /// <summary>
        /// Skips folders that already exist. An exception stops the loop, so later folders in the
        /// same call are not created.
        /// </summary>
        private static void CreateDirectory(params string[] directoryName)
        {
            foreach (var s in directoryName)
            {
                if (!Directory.Exists(s))
                    Directory.CreateDirectory(s);
            }
        }
    }
}
