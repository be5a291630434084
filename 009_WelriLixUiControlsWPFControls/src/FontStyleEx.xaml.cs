/*
 * A font toolbar control that edits a font style and applies it to an attached RichTextBox.
 * OnApplyTemplate finds the combo boxes and buttons in the control's template, wires their
 * handlers and fills the family and size lists. A caller then sets MyMessageBox and loads a full
 * style with LoadFontStyleSettings before the user edits anything. Each user edit goes through a
 * Set method that updates the fontStyleInfo field, the toolbar and the text box, then raises
 * FontStyleChanged with only the changed property and a fresh key. Changes from outside come back
 * through LoadFontStyleSettings, which uses that key to drop a repeat of the last key it recorded
 * and applies values without raising the event.
 */
namespace WelriLix.Ui.Controls.WPF.Controls {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Threading;
    using WelriLix.Common;
    using WelriLix.Common.Receive;

    public class FontStyleEx : UserControl {
        private ComboBox FontFamilyBox;
        private ComboBox FontSizeBox;

        private Button Img_FontBlod;
        private Button Img_FontItalic;
        private Button Img_FontUnderline;
        private Button Img_FontColor;
        /// <summary>
        /// Orange halo with blur radius 10 and shadow depth 0, so the shadow surrounds an element
        /// evenly instead of being offset; built in initUI and released in Dispose.
        /// </summary>
        private System.Windows.Media.Effects.DropShadowEffect glow = null;

        /// <summary>
        /// Set by the host. Every handler returns early while it is null, and each Set method skips
        /// its text box part, so style values can be held before a box is attached.
        /// </summary>
        public RichTextBox MyMessageBox;
        /// <summary>
        /// Key of the last event raised or load applied; LoadFontStyleSettings compares incoming
        /// keys against it.
        /// </summary>
        private string key = string.Empty;
        /// <summary>
        /// Current full style. It stays null until a FontChangedType.All load creates it, and the
        /// click handlers and single-property loads read it directly.
        /// </summary>
        private FontStyleInfo fontStyleInfo;

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // The template must supply all six parts with these names and types, because the
            // subscriptions below dereference them.
            this.FontFamilyBox = this.GetTemplateChild("FontFamilyBox") as ComboBox;
            this.FontSizeBox = this.GetTemplateChild("FontSizeBox") as ComboBox;
            this.Img_FontBlod = this.GetTemplateChild("Img_FontBlod") as Button;
            this.Img_FontItalic = this.GetTemplateChild("Img_FontItalic") as Button;
            this.Img_FontUnderline = this.GetTemplateChild("Img_FontUnderline") as Button;
            this.Img_FontColor = this.GetTemplateChild("Img_FontColor") as Button;


            this.FontFamilyBox.SelectionChanged += this.FontFamilyBox_SelectionChanged;
            this.FontSizeBox.SelectionChanged += this.FontSizeBox_SelectionChanged;



            this.Img_FontBlod.Click += this.Img_FontBlod_Click;
            this.Img_FontItalic.Click += this.Img_FontItalic_Click;
            this.Img_FontUnderline.Click += this.Img_FontUnderline_Click;
            this.Img_FontColor.Click += this.Img_FontColor_Click;

            // Filled here rather than in the constructor because the combo boxes exist only after
            // the template is applied.
            this.initFontData();
            // Collapsed, the state from which the 字体 button shows the bar.
            this.Visibility = Visibility.Collapsed;



        }


        public delegate void FontStyleChangedHandel(object sender, FontStyleChangedEventArgs e);
        /// <summary>
        /// Raised only for edits made through this toolbar, never by LoadFontStyleSettings.
        /// </summary>
        public event FontStyleChangedHandel FontStyleChanged;


        static FontStyleEx() {
            // The parts looked up in OnApplyTemplate come from this control's style in Themes/Generic.xaml.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FontStyleEx), new FrameworkPropertyMetadata(typeof(FontStyleEx)));
        }

        /// <summary>
        /// Only builds the glow effect; template parts are not available until OnApplyTemplate.
        /// </summary>
        public FontStyleEx() {
            this.initUI();
        }

        /// <summary>
        /// Dereferences the template parts and MyMessageBox, so it needs both to be present.
        /// Afterwards every handler stops at its null check on MyMessageBox.
        /// </summary>
        public void Dispose()
        {
            this.FontSizeBox.Items.Clear();
            this.FontFamilyBox.Items.Clear();
            this.FontFamilyBox.ItemsSource = null;
            this.MyMessageBox.TextChanged -= this.MyMessageBoxOnTextChanged;
            this.MyMessageBox = null;
            this.glow = null;
        }

        /// <summary>
        /// Reacts only to user picks. The Set methods detach this handler while they write the box
        /// text, and the equality check ignores reselecting the current family.
        /// </summary>
        private void FontFamilyBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (this.MyMessageBox == null) {
                return;
            }
            if (this.FontFamilyBox.SelectedItem != null && this.fontStyleInfo != null) {
                string fontFamily = this.FontFamilyBox.SelectedItem.ToString();
                if (this.fontStyleInfo.FontFamily != fontFamily) {
                    this.SetFontFamily(fontFamily);
                    this.OnFontStyleChanged(FontChangedType.FontFamily, this.fontStyleInfo);
                }
            }

        }

        private void FontSizeBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (this.MyMessageBox == null) {
                return;
            }
            if (this.FontSizeBox.SelectedItem != null && this.fontStyleInfo != null) {
                // Items are boxed ints added by initFontData, so this unboxing cast matches them.
                int fontSize = (int)this.FontSizeBox.SelectedItem;
                if (this.fontStyleInfo.FontSize != fontSize) {
                    this.SetFontSize(fontSize);
                    this.OnFontStyleChanged(FontChangedType.FontSize, this.fontStyleInfo);
                }
            }


        }


        private void BlodBorder_MouseEnter(object sender, MouseEventArgs e) {
        }

        private void BlodBorder_MouseLeave(object sender, MouseEventArgs e) {
            bool isBold = this.fontStyleInfo.IsBold;
        }

        /// <summary>
        /// Toggles from the stored value rather than from the button, so fontStyleInfo remains the
        /// source of state; the event carries the new value.
        /// </summary>
        private void Img_FontBlod_Click(object sender, RoutedEventArgs e) {
            if (this.MyMessageBox == null) {
                return;
            }
            this.SetIsBold(!this.fontStyleInfo.IsBold);
            this.OnFontStyleChanged(FontChangedType.IsBold, this.fontStyleInfo);
        }

        private void ItalicBorder_MouseEnter(object sender, MouseEventArgs e) {
        }

        private void ItalicBorder_MouseLeave(object sender, MouseEventArgs e) {
            bool isItalic = this.fontStyleInfo.IsItalic;
        }

        private void Img_FontItalic_Click(object sender, RoutedEventArgs e) {
            if (this.MyMessageBox == null) {
                return;
            }
            this.SetIsItalic(!this.fontStyleInfo.IsItalic);
            this.OnFontStyleChanged(FontChangedType.IsItalic, this.fontStyleInfo);
        }


        private void UnderlineBorder_MouseEnter(object sender, MouseEventArgs e) {
        }

        private void UnderlineBorder_MouseLeave(object sender, MouseEventArgs e) {
            bool isUnderline = this.fontStyleInfo.IsUnderline;
        }

        private void Img_FontUnderline_Click(object sender, RoutedEventArgs e) {
            if (this.MyMessageBox == null) {
                return;
            }
            this.SetIsUnderline(!this.fontStyleInfo.IsUnderline);
            this.OnFontStyleChanged(FontChangedType.IsUnderline, this.fontStyleInfo);
        }

        private void FontColorBorder_MouseEnter(object sender, MouseEventArgs e) {
        }

        private void FontColorBorder_MouseLeave(object sender, MouseEventArgs e) {
        }

        private void Img_FontColor_Click(object sender, RoutedEventArgs e) {
            if (this.MyMessageBox == null) {
                return;
            }
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            // The stored foreground must be a string ColorConverter can parse, such as
            // "#FF000000". Only R, G and B reach the dialog, so alpha is dropped.
            System.Windows.Media.Color c = (System.Windows.Media.Color)ColorConverter.ConvertFromString(this.fontStyleInfo.Foreground);
            colorDialog.Color = System.Drawing.Color.FromArgb(c.R, c.G, c.B);
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                // FromRgb makes the color fully opaque, and brush.ToString() gives the #AARRGGBB
                // form; choosing pure red yields "#FFFF0000". Because the test compares text, a
                // stored "#80FF0000" accepted unchanged still counts as a change.
                Brush brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B));
                if (brush.ToString() != this.fontStyleInfo.Foreground) {
                    this.SetForeground(brush.ToString());
                    this.OnFontStyleChanged(FontChangedType.Foreground, this.fontStyleInfo);
                }
            }
        }

        /// <summary>
        /// Builds a new FontStyleInfo with only the property named by fontChangedType copied; the
        /// others keep FontStyleInfo defaults, so receivers should read only the field that
        /// FontChangedType names. All copies nothing.
        /// </summary>
        private void OnFontStyleChanged(FontChangedType fontChangedType, WelriLix.Common.Receive.FontStyleInfo fontStyleInfo) {
            if (this.FontStyleChanged != null) {
                WelriLix.Common.Receive.FontStyleInfo info = new FontStyleInfo();
                switch (fontChangedType) {
                case FontChangedType.FontFamily:
                    info.FontFamily = fontStyleInfo.FontFamily;
                    break;
                case FontChangedType.FontSize:
                    info.FontSize = fontStyleInfo.FontSize;
                    break;
                case FontChangedType.Foreground:
                    info.Foreground = fontStyleInfo.Foreground;
                    break;
                case FontChangedType.IsBold:
                    info.IsBold = fontStyleInfo.IsBold;
                    break;
                case FontChangedType.IsItalic:
                    info.IsItalic = fontStyleInfo.IsItalic;
                    break;
                case FontChangedType.IsUnderline:
                    info.IsUnderline = fontStyleInfo.IsUnderline;
                    break;
                }
                FontStyleChangedEventArgs e = new FontStyleChangedEventArgs(fontChangedType, info);
                // Recording the key before invoking means a later LoadFontStyleSettings call that
                // passes this same key back returns at once.
                this.key = e.Key;
                FontStyleChanged(this, e);
            }
        }

        private void initUI() {
            this.glow = new DropShadowEffect();
            this.glow.BlurRadius = 10;
            this.glow.ShadowDepth = 0;
            this.glow.Color = Colors.Orange;
        }


        private void initFontData() {
            // Names come from System.Drawing's installed font families; SelectionChanged reads
            // these strings back.
            foreach (System.Drawing.FontFamily f in System.Drawing.FontFamily.Families) {
                this.FontFamilyBox.Items.Add(f.Name);
            }
            // The jumps reshape the list. After 24 it becomes 32 and the step gives 34; after 34
            // it becomes 46 and the step gives 48; after 48 it becomes 70 and the step gives 72.
            // The result is 8 to 24 in steps of 2, then 34, 48 and 72, for 12 sizes.
            for (int i = 8; i <= 72; i += 2) {
                this.FontSizeBox.Items.Add(i);
                if (i == 24) {
                    i = 32;
                    continue;
                }
                if (i == 34) {
                    i = 46;
                    continue;
                }
                if (i == 48) {
                    i = 70;
                }
            }

        }

        /// <summary>
        /// Single-property types call a Set method only when the incoming value differs. Set
        /// methods never raise FontStyleChanged, so a load is not broadcast again. The parameter
        /// shadows the field: this.fontStyleInfo is the current state, and the bare name is the
        /// incoming one.
        /// </summary>
        public void LoadFontStyleSettings(WelriLix.Common.Receive.FontStyleInfo fontStyleInfo, FontChangedType type, string key) {
            // The key is recorded for loads as well, so repeating a load with the same key is
            // ignored.
            if (this.key == key) return;
            this.key = key;
            switch (type) {
            case FontChangedType.FontFamily:
                if (this.fontStyleInfo.FontFamily != fontStyleInfo.FontFamily) {
                    this.SetFontFamily(fontStyleInfo.FontFamily);
                }
                break;
            case FontChangedType.FontSize:
                if (this.fontStyleInfo.FontSize != fontStyleInfo.FontSize) {
                    this.SetFontSize(fontStyleInfo.FontSize);
                }
                break;
            case FontChangedType.IsItalic:
                if (this.fontStyleInfo.IsItalic != fontStyleInfo.IsItalic) {
                    this.SetIsItalic(fontStyleInfo.IsItalic);
                }
                break;
            case FontChangedType.Foreground:
                if (this.fontStyleInfo.Foreground != fontStyleInfo.Foreground) {
                    this.SetForeground(fontStyleInfo.Foreground);
                }
                break;
            case FontChangedType.IsBold:
                if (this.fontStyleInfo.IsBold != fontStyleInfo.IsBold) {
                    this.SetIsBold(fontStyleInfo.IsBold);
                }
                break;
            case FontChangedType.IsUnderline:
                if (this.fontStyleInfo.IsUnderline != fontStyleInfo.IsUnderline) {
                    this.SetIsUnderline(fontStyleInfo.IsUnderline);
                }
                break;
            case FontChangedType.All:
                // Created before the Set calls because they write into it. Every property is then
                // applied without comparison.
                this.fontStyleInfo = new FontStyleInfo();

                this.SetFontFamily(fontStyleInfo.FontFamily);
                this.SetFontSize(fontStyleInfo.FontSize);
                this.SetIsItalic(fontStyleInfo.IsItalic);
                this.SetForeground(fontStyleInfo.Foreground);
                this.SetIsBold(fontStyleInfo.IsBold);
                this.SetIsUnderline(fontStyleInfo.IsUnderline);
                break;
            }
        }

        public void LoadFontStyleSettings(WelriLix.Common.Receive.FontStyleInfo fontStyleInfo) {
            // A new GUID will not match the stored key, so a whole-style load always runs.
            this.LoadFontStyleSettings(fontStyleInfo, FontChangedType.All, Guid.NewGuid().ToString());
            return;
        }



        private void SetFontFamily(string fontFamily) {
            this.fontStyleInfo.FontFamily = fontFamily;
            // Detached around the Text write so that selecting the matching item does not re-enter
            // the handler and raise an event.
            this.FontFamilyBox.SelectionChanged -= this.FontFamilyBox_SelectionChanged;
            this.FontFamilyBox.Text = fontFamily;
            this.FontFamilyBox.SelectionChanged += this.FontFamilyBox_SelectionChanged;
            if (this.MyMessageBox != null) {
                this.MyMessageBox.FontFamily = new FontFamily(fontFamily);
            }
        }

        private void SetFontSize(int fontSize) {
            this.fontStyleInfo.FontSize = fontSize;
            this.FontSizeBox.SelectionChanged -= this.FontSizeBox_SelectionChanged;
            // The box text is the number as a string, such as "24".
            this.FontSizeBox.Text = fontSize.ToString();
            this.FontSizeBox.SelectionChanged += this.FontSizeBox_SelectionChanged;
            if (this.MyMessageBox != null) {
                this.MyMessageBox.FontSize = fontSize;
            }
        }

        private void SetIsItalic(bool isItalic) {
            this.fontStyleInfo.IsItalic = isItalic;

            if (this.MyMessageBox != null) {
                if (isItalic) {
                    this.MyMessageBox.FontStyle = FontStyles.Italic;
                    // Bold and italic buttons get int tags 1 or 0, set only while a text box is
                    // attached.
                    this.Img_FontItalic.Tag = 1;
                } else {
                    this.MyMessageBox.FontStyle = FontStyles.Normal;
                    this.Img_FontItalic.Tag = 0;
                }
            }
        }

        private void SetForeground(string foreground) {
            // Parsing happens before the field is written, so a string that fails to parse leaves
            // fontStyleInfo unchanged.
            Brush brush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(foreground));
            this.fontStyleInfo.Foreground = foreground;
            if (this.MyMessageBox != null) {
                // Clone gives the text box its own brush instance.
                this.MyMessageBox.Foreground = brush.Clone();
                // True unless the foreground equals Brushes.Black as text, "#FF000000"; only that
                // exact form counts as black.
                this.Img_FontColor.DataContext = (this.fontStyleInfo.Foreground == Brushes.Black.ToString())? false: true;
            }
        }


        private void SetIsBold(bool isBold) {
            this.fontStyleInfo.IsBold = isBold;

            if (this.MyMessageBox != null) {
                if (isBold) {
                    this.MyMessageBox.FontWeight = FontWeights.Bold;
                    this.Img_FontBlod.Tag = 1;
                } else {
                    this.MyMessageBox.FontWeight = FontWeights.Normal;
                    this.Img_FontBlod.Tag = 0;
                }
            }
        }

        private void SetIsUnderline(bool isUnderline) {
            this.fontStyleInfo.IsUnderline = isUnderline;

            if (this.MyMessageBox != null) {
                // Unlike bold and italic, this tag is the string "1" or "0".
                this.Img_FontUnderline.Tag = isUnderline ? "1" : "0";
                // Underline is applied per Run rather than through a box property, so one pass
                // updates existing text now. The -= before += leaves at most one subscription.
                this.MyMessageBoxOnTextChanged(null, null);
                this.MyMessageBox.TextChanged -= this.MyMessageBoxOnTextChanged;
                this.MyMessageBox.TextChanged += this.MyMessageBoxOnTextChanged;
            }
        }




        /// <summary>
        /// Only Runs directly inside top-level Paragraphs are reached; Runs nested in Spans, such
        /// as Bold or Italic inlines, or in other block types are skipped. Exceptions from the walk
        /// are swallowed, so decoration may be left partly applied.
        /// </summary>
        private void MyMessageBoxOnTextChanged(object sender, TextChangedEventArgs e) {
            try {
                foreach (Block b in this.MyMessageBox.Document.Blocks) {
                    if (b is System.Windows.Documents.Paragraph) {
                        foreach (Inline l in (b as System.Windows.Documents.Paragraph).Inlines) {
                            if (l is System.Windows.Documents.Run) {
                                (l as System.Windows.Documents.Run).TextDecorations = this.fontStyleInfo.IsUnderline ? TextDecorations.Underline : null;
                            }
                        }
                    }
                }
            } catch (Exception) {
            }
            // With underline on, the handler unsubscribes after one pass. With it off, it stays
            // subscribed and clears decorations on every text change.
            if (this.fontStyleInfo.IsUnderline) {
                this.MyMessageBox.TextChanged -= this.MyMessageBoxOnTextChanged;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
        }


    }

    /// <summary>
    /// Read-only after construction. Each instance gets its own GUID key, which FontStyleEx records
    /// and LoadFontStyleSettings compares.
    /// </summary>
    public class FontStyleChangedEventArgs : EventArgs {
        private FontChangedType fontChangedType;
        private WelriLix.Common.Receive.FontStyleInfo fontStyleInfo;
        private string key;

        public FontStyleChangedEventArgs(FontChangedType fontChangedType, WelriLix.Common.Receive.FontStyleInfo fontStyleInfo) {
            this.fontChangedType = fontChangedType;
            this.fontStyleInfo = fontStyleInfo;
            this.key = System.Guid.NewGuid().ToString();
        }

        public FontChangedType FontChangedType {
            get {
                return this.fontChangedType;
            }
        }

        public WelriLix.Common.Receive.FontStyleInfo FontStyleInfo {
            get {
                return this.fontStyleInfo;
            }
        }

        public string Key {
            get {
                return this.key;
            }
        }
    }
}
