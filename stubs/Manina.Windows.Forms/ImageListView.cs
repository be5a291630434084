// Stand-in for Manina ImageListView: a stock ListView of thumbnail tiles, with the 9-argument Items.Add and the SourceId that the uploader's list uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Manina.Windows.Forms
{
    public enum UseEmbeddedThumbnails { Auto, Always, Never }

    public enum ColumnType { Name, FileSize, Custom }

    public static class Utility
    {
        public class Tuple<T1, T2, T3>
        {
            public Tuple(T1 item1, T2 item2, T3 item3)
            {
                Item1 = item1;
                Item2 = item2;
                Item3 = item3;
            }

            public T1 Item1 { get; private set; }
            public T2 Item2 { get; private set; }
            public T3 Item3 { get; private set; }
        }
    }

    /// <summary>
    /// Colours as "Name=#RRGGBB;..."; BackColor and ForeColor are applied to the list.
    /// </summary>
    public class ImageListViewColor
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase);

        public ImageListViewColor(string definition)
        {
            foreach (var pair in (definition ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=');
                if (parts.Length == 2)
                {
                    _colors[parts[0].Trim()] = ColorTranslator.FromHtml(parts[1].Trim());
                }
            }
        }

        internal Color? Get(string name)
        {
            Color color;
            return _colors.TryGetValue(name, out color) ? color : (Color?)null;
        }
    }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(ImageListViewItem item, Point location, MouseButtons buttons)
        {
            Item = item;
            Location = location;
            Buttons = buttons;
        }

        public ImageListViewItem Item { get; private set; }
        public Point Location { get; private set; }
        public MouseButtons Buttons { get; private set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public delegate void ItemDoubleClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>
    /// A tile: its image file, its text, and the id of the record it shows.
    /// </summary>
    public class ImageListViewItem
    {
        private readonly ImageListView _owner;
        private string _fileName;
        private bool _enabled = true;
        private int _editing;

        internal ImageListViewItem(ImageListView owner, string fileName, string text, int sourceId)
        {
            _owner = owner;
            _fileName = fileName;
            SourceId = sourceId;
            ListViewItem = new ListViewItem(text) { Tag = this };
        }

        internal ListViewItem ListViewItem { get; private set; }

        public int SourceId { get; set; }
        public string SourceType { get; set; }
        public string SourcePath { get; set; }
        public string Keyword { get; set; }
        public string Contributor { get; set; }
        public string FileSize { get; set; }
        public string IndexUrl { get; set; }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                if (_editing == 0)
                {
                    _owner.UpdateThumbnail(this);
                }
            }
        }

        public string Text
        {
            get { return ListViewItem.Text; }
            set { ListViewItem.Text = value; }
        }

        public bool Selected
        {
            get { return ListViewItem.Selected; }
            set { ListViewItem.Selected = value; }
        }

        /// <summary>
        /// A disabled tile is greyed.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                ListViewItem.ForeColor = value ? _owner.ForeColor : SystemColors.GrayText;
            }
        }

        public void BeginEdit()
        {
            _editing++;
        }

        public void EndEdit()
        {
            if (_editing > 0 && --_editing == 0)
            {
                _owner.UpdateThumbnail(this);
            }
        }
    }

    public class ImageListView : ListView
    {
        private readonly ImageList _thumbnails = new ImageList { ColorDepth = ColorDepth.Depth24Bit, ImageSize = new Size(120, 120) };
        private ImageListViewColor _colors;
        private bool _selectionPending;

        public ImageListView()
        {
            View = View.LargeIcon;
            MultiSelect = true;
            LargeImageList = _thumbnails;
            Items = new ImageListViewItemCollection(this);
            SelectedItems = new ImageListViewSelectedItemCollection(this);
        }

        public event ItemClickEventHandler ItemClick;
        public event ItemDoubleClickEventHandler ItemDoubleClick;
        public event EventHandler SelectionChanged;

        public new ImageListViewItemCollection Items { get; private set; }
        public new ImageListViewSelectedItemCollection SelectedItems { get; private set; }

        public bool AllowDrag { get; set; }
        /// <summary>
        /// CacheLimit, PersistentCacheDirectory and PersistentCacheSize are only stored in this
        /// stub; the library uses them to bound its thumbnail cache and to keep thumbnails on disk.
        /// </summary>
        public string CacheLimit { get; set; }
        public Font ColumnHeaderFont { get; set; }
        public Font GroupHeaderFont { get; set; }
        public string PersistentCacheDirectory { get; set; }
        public long PersistentCacheSize { get; set; }

        /// <summary>
        /// Scroll bars always show when the tiles do not fit.
        /// </summary>
        public bool ScrollBars { get; set; }

        public Size ThumbnailSize
        {
            get { return _thumbnails.ImageSize; }
            set { _thumbnails.ImageSize = value; }
        }

        public ImageListViewColor Colors
        {
            get { return _colors; }
            set
            {
                _colors = value;
                var back = value == null ? null : value.Get("BackColor");
                if (back.HasValue)
                {
                    BackColor = back.Value;
                }
                var fore = value == null ? null : value.Get("ForeColor");
                if (fore.HasValue)
                {
                    ForeColor = fore.Value;
                }
            }
        }

        /// <summary>
        /// Only lets the renderer adjust the stock ListView, whereas in the library the renderer
        /// does all the drawing.
        /// </summary>
        public void SetRenderer(ImageListViewRenderer renderer)
        {
            if (renderer != null)
            {
                renderer.Apply(this);
            }
        }

        public void ClearSelection()
        {
            base.SelectedItems.Clear();
        }

        /// <summary>
        /// The index of the first tile whose text starts with the given text, or -1.
        /// </summary>
        public int FindString(string text)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Text.StartsWith(text, StringComparison.CurrentCultureIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Loads the picture on the calling thread the first time a file name is seen and reuses it
        /// afterwards, where the library makes thumbnails in the background. A missing file, or one
        /// that is not a picture, adds no image, so the tile's image key matches nothing and the
        /// tile shows no thumbnail.
        /// </summary>
        internal void UpdateThumbnail(ImageListViewItem item)
        {
            var key = item.FileName ?? string.Empty;
            if (!_thumbnails.Images.ContainsKey(key))
            {
                var image = LoadImage(key);
                if (image != null)
                {
                    _thumbnails.Images.Add(key, image);
                }
            }
            item.ListViewItem.ImageKey = key;
        }

        /// <summary>
        /// The picture in a file, read through a stream so the path is opened as any file is.
        /// </summary>
        private static Image LoadImage(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                {
                    return null;
                }
                using (var stream = new MemoryStream(File.ReadAllBytes(fileName)))
                using (var image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// A selection changed by a mouse press is reported when the button is let go, after the click.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            _selectionPending = MouseButtons != MouseButtons.None;
            if (!_selectionPending && SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_selectionPending && SelectionChanged != null)
            {
                _selectionPending = false;
                SelectionChanged(this, e);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            var hit = GetItemAt(e.X, e.Y);
            if (hit != null && ItemClick != null)
            {
                ItemClick(this, new ItemClickEventArgs((ImageListViewItem)hit.Tag, e.Location, e.Button));
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var hit = GetItemAt(e.X, e.Y);
            if (hit != null && ItemDoubleClick != null)
            {
                ItemDoubleClick(this, new ItemClickEventArgs((ImageListViewItem)hit.Tag, e.Location, e.Button));
            }
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            drgevent.Effect = AllowDrop && drgevent.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _thumbnails.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Makes the thumbnails of the tiles.
        /// </summary>
        public abstract class ImageListViewItemAdaptor : IDisposable
        {
            public abstract Image GetThumbnail(object key, Size size, UseEmbeddedThumbnails useEmbeddedThumbnails, bool useExifOrientation, bool useWIC);
            public abstract string GetUniqueIdentifier(object key, Size size, UseEmbeddedThumbnails useEmbeddedThumbnails, bool useExifOrientation, bool useWIC);
            public abstract string GetSourceImage(object key);
            public abstract Utility.Tuple<ColumnType, string, object>[] GetDetails(object key, bool useWIC);
            public abstract void Dispose();
        }

        /// <summary>
        /// How the tiles are laid out.
        /// </summary>
        public abstract class ImageListViewRenderer
        {
            internal abstract void Apply(ImageListView view);
        }
    }

    public class ImageListViewItemCollection : IEnumerable<ImageListViewItem>
    {
        private readonly ImageListView _owner;

        internal ImageListViewItemCollection(ImageListView owner)
        {
            _owner = owner;
        }

        public int Count
        {
            get { return ((ListView)_owner).Items.Count; }
        }

        public ImageListViewItem this[int index]
        {
            get { return (ImageListViewItem)((ListView)_owner).Items[index].Tag; }
        }

        /// <summary>
        /// Adds a tile showing the image file, for the record sourceId of the given kind.
        /// </summary>
        public ImageListViewItem Add(string fileName, string sourceType, string sourcePath, int sourceId, string text, string keyword, string contributor, string fileSize, string indexUrl)
        {
            var item = new ImageListViewItem(_owner, fileName, text, sourceId)
            {
                SourceType = sourceType,
                SourcePath = sourcePath,
                Keyword = keyword,
                Contributor = contributor,
                FileSize = fileSize,
                IndexUrl = indexUrl
            };
            item.ListViewItem.ToolTipText = string.Join("\n", new[] { text, keyword, contributor, fileSize }.Where(s => !string.IsNullOrEmpty(s)));
            ((ListView)_owner).Items.Add(item.ListViewItem);
            _owner.UpdateThumbnail(item);
            return item;
        }

        public void Clear()
        {
            ((ListView)_owner).Items.Clear();
        }

        public IEnumerator<ImageListViewItem> GetEnumerator()
        {
            foreach (ListViewItem item in ((ListView)_owner).Items)
            {
                yield return (ImageListViewItem)item.Tag;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ImageListViewSelectedItemCollection : IEnumerable<ImageListViewItem>
    {
        private readonly ImageListView _owner;

        internal ImageListViewSelectedItemCollection(ImageListView owner)
        {
            _owner = owner;
        }

        public int Count
        {
            get { return ((ListView)_owner).SelectedItems.Count; }
        }

        public IEnumerator<ImageListViewItem> GetEnumerator()
        {
            foreach (ListViewItem item in ((ListView)_owner).SelectedItems)
            {
                yield return (ImageListViewItem)item.Tag;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace Manina.Windows.Forms.ImageListViewRenderers
{
    /// <summary>
    /// Tiles of the given width: the thumbnail with its text beneath.
    /// </summary>
    public class TilesRenderer : ImageListView.ImageListViewRenderer
    {
        private readonly int _tileWidth;

        public TilesRenderer(int tileWidth)
        {
            _tileWidth = tileWidth;
        }

        /// <summary>
        /// The tile width is kept but never used: this only picks the stock large-icon view and
        /// turns on tooltips, whereas the library's renderer sizes the tiles by it.
        /// </summary>
        internal override void Apply(ImageListView view)
        {
            view.View = View.LargeIcon;
            view.ShowItemToolTips = true;
        }
    }
}

namespace Manina.Windows.Forms.ImageListViewItemAdaptors
{
    /// <summary>
    /// Thumbnails of images given by a file path or file URI.
    /// </summary>
    public class URIAdaptor : ImageListView.ImageListViewItemAdaptor
    {
        /// <summary>
        /// Reads only local files and ignores the embedded-thumbnail, EXIF and WIC flags. The
        /// picture is stretched to the full size given rather than fitted by its aspect ratio as
        /// the library does.
        /// </summary>
        public override Image GetThumbnail(object key, Size size, UseEmbeddedThumbnails useEmbeddedThumbnails, bool useExifOrientation, bool useWIC)
        {
            var path = GetSourceImage(key);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            using (var stream = new MemoryStream(File.ReadAllBytes(path)))
            using (var source = Image.FromStream(stream))
            {
                return new Bitmap(source, size);
            }
        }

        public override string GetUniqueIdentifier(object key, Size size, UseEmbeddedThumbnails useEmbeddedThumbnails, bool useExifOrientation, bool useWIC)
        {
            return key + ":" + size.Width + "x" + size.Height;
        }

        /// <summary>
        /// A file URI gives its local path, and any other string is passed back unchanged. A web
        /// address therefore fails File.Exists and yields no thumbnail, where the library's URI
        /// adaptor downloads it.
        /// </summary>
        public override string GetSourceImage(object key)
        {
            var text = key as string;
            if (text == null)
            {
                return null;
            }
            Uri uri;
            if (Uri.TryCreate(text, UriKind.Absolute, out uri) && uri.IsFile)
            {
                return uri.LocalPath;
            }
            return text;
        }

        /// <summary>
        /// Reports only the name and the size in bytes; the library reads further details such as
        /// dates and image dimensions.
        /// </summary>
        public override Utility.Tuple<ColumnType, string, object>[] GetDetails(object key, bool useWIC)
        {
            var path = GetSourceImage(key);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return new Utility.Tuple<ColumnType, string, object>[0];
            }
            var info = new FileInfo(path);
            return new[]
            {
                new Utility.Tuple<ColumnType, string, object>(ColumnType.Name, string.Empty, info.Name),
                new Utility.Tuple<ColumnType, string, object>(ColumnType.FileSize, string.Empty, info.Length)
            };
        }

        public override void Dispose()
        {
        }
    }
}
