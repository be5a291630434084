/*
 * Reads emoticon definitions from two XML files under the application base directory into
 * ImageClass entries and caches them in one list. LoadFaceImage builds that list with type 0
 * entries from the face folder followed by type 1 entries from the qqface folder. GetFace looks
 * entries up by id. Two helpers load an image file either as a WPF BitmapImage or as a
 * System.Drawing image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;

namespace WelriLix
{
    public class LoadFace
    {
        /// <summary>
        /// Set only by GetInstance. The constructor checks it to skip loading when a shared
        /// instance already exists.
        /// </summary>
        private static LoadFace Thisobj;
        private string _defaultXmlPath = Path.Combine(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Images\\face\\Elfinface.xml");
        private string _qqXmlPath = Path.Combine(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Images\\qqface\\Elfinface.xml");
        private string RootPath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;

        private List<ImageClass> _FaceList = new List<ImageClass>();

        /// <summary>
        /// While GetInstance builds the first shared instance, Thisobj is still null, so that
        /// instance loads its list. Instances created later start empty until LoadFaceImage is
        /// called.
        /// </summary>
        public LoadFace()
        {
            if (Thisobj == null)
            {
                LoadFaceImage();
            }
        }
        public void Dispose()
        {

        }
        public static LoadFace GetInstance()
        {
            if (Thisobj == null)
                Thisobj = new LoadFace();
            return Thisobj;
        }

        /// <summary>
        /// Each Emoticon element must carry tip, frame, id and shortcut attributes. A missing
        /// attribute or an unreadable file throws, and the catch returns an empty list for the
        /// whole file. For example, dirName "face" and frame "a.gif" give FacePath
        /// ApplicationBase\Images\face\a.gif.
        /// </summary>
        public List<ImageClass> GetFaceImage(int type, string _xmlPath, string dirName)
        {
            try
            {
                var list = System.Xml.Linq.XDocument.Load(_xmlPath).Descendants("Emoticons").Elements("Emoticon").Select(emoticon => emoticon);
                List<ImageClass> list1 = new List<ImageClass>();

                foreach (var item in list)
                {
                    ImageClass imgobj = new ImageClass();

                    imgobj.tip = item.Attribute("tip").Value;
                    string fPath = Path.Combine(RootPath, "Images", dirName, item.Attribute("frame").Value);
                    imgobj.FacePath = fPath;
                    imgobj.Id = item.Attribute("id").Value;
                    imgobj.frame = item.Attribute("frame").Value;
                    imgobj.shortcut = item.Attribute("shortcut").Value;
                    imgobj.Type = type;
                    list1.Add(imgobj);
                }
                return list1;
            }
            catch
            {
                return new List<ImageClass>();
            }
        }

        /// <summary>
        /// Returns the cached list only when it is non-empty, so if both files yield nothing, each
        /// call reads them again.
        /// </summary>
        public List<ImageClass> LoadFaceImage()
        {
            if (_FaceList.Any())
                return _FaceList;

            var z = GetFaceImage(0, _defaultXmlPath, "face");
            z.AddRange(GetFaceImage(1, _qqXmlPath, "qqface"));
            _FaceList = z;
            return z;
        }


        /// <summary>
        /// Find returns the first entry whose Id matches, or null. Type 0 entries come first, so a
        /// type 0 entry wins when both files use the same id.
        /// </summary>
        public ImageClass GetFace(string id)
        {
            if (_FaceList == null)
            {
                return null;
            }
            return _FaceList.Find(c => c.Id == id);
        }

        /// <summary>
        /// The whole file is read into memory and the reader is closed before decoding, so the
        /// BitmapImage decodes from a MemoryStream rather than from the file stream. A missing path
        /// gives null.
        /// </summary>
        public BitmapImage GetImageByPath(string path)
        {
            if (File.Exists(path))
            {
                FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read);
                BinaryReader reader = new BinaryReader(stream);
                var info = new FileInfo(path);
                var buffer = reader.ReadBytes((Int32)info.Length);
                reader.Close();
                var bi = new BitmapImage();
                bi.BeginInit();
                var ms = new System.IO.MemoryStream(buffer);
                bi.StreamSource = ms;
                bi.EndInit();
                return bi;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when the file is missing or when loading throws, because drawingImage is
        /// still unset in the catch.
        /// </summary>
        public System.Drawing.Image GetDrawingImageByPath(string path)
        {
            System.Drawing.Image drawingImage = null;
            try
            {

                if (File.Exists(path))
                {
                    drawingImage = System.Drawing.Image.FromFile(path);
                    return drawingImage;

                }
                else
                {
                    return null;
                }
            }
            catch { return drawingImage; }

        }

    }
}
