/*
 * Holds one emoticon entry: LoadFace fills the path, tip, id, shortcut, frame and Type from XML
 * attributes, and ImageExt filters entries by Type and copies those fields into its selection
 * event arguments.
 */
using System;

namespace WelriLix
{
    public class ImageClass
    {
        private bool _Left;
        private bool _Top;
        private bool _First;
        /// <summary>
        /// Starts true, unlike the other three flags, which start false.
        /// </summary>
        private bool _Visibility = true;

        /// <summary>
        /// LoadFace sets 0 for entries read from the face folder and 1 for the qqface folder, and
        /// ImageExt uses this value to split entries between its two list boxes.
        /// </summary>
        public int Type { get; set; }

        public string FacePath { get; set; }

        public string tip { get; set; }

        public string Id { get; set; }

        public string shortcut { get; set; }

        public string frame { get; set; }

        public bool Visibility
        {
            get { return _Visibility; }
            set { _Visibility = value; }
        }

        public bool Left
        {
            get { return _Left; }
            set { _Left = value; }
        }

        public bool Top
        {
            get { return _Top; }
            set { _Top = value; }
        }

        public bool First
        {
            get { return _First; }
            set { _First = value; }
        }

        public ImageClass()
        {
        }
    }
}
