/*
 * Starts and stops GIF animation in rich text boxes as their content scrolls. AddMonitor registers
 * a decoder under its RichTextBox in a shared static dictionary and, once the box is loaded, hooks
 * the box's inner ScrollViewer. On each scroll, images of decoders whose content lies within the
 * viewport, widened by 50 pixels each way, are animated and the rest are stopped. Unloading the
 * box drops its entry and its decoders.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.Views;

namespace WelriLix.mvc.Common.Converter
{
    public class RichtextboxGifImageHelper
    {
        #region 监控开关
        /// <summary>
        /// Keyed by the box itself; entries are created by AddMonitor or RtbOnLoaded and removed by
        /// RtbOnUnloaded.
        /// </summary>
        private static ConcurrentDictionary<RichTextBox, List<RichTextboxDecoder>> _dict;
        static RichtextboxGifImageHelper()
        {
            _dict = new ConcurrentDictionary<RichTextBox, List<RichTextboxDecoder>>();
        }

        private static void MonitorAnimate(RichTextBox rtb)
        {
            if (rtb == null)
                return;
            // A box already in the dictionary counts as hooked, so later decoders for it are only
            // added to its list.
            if (_dict.ContainsKey(rtb))
                return;
            if (rtb.IsLoaded) { RtbOnLoaded(rtb, null);  return; }
            rtb.Loaded += RtbOnLoaded;
        }

        public static void AddMonitor(RichTextBox rtb, RichTextboxDecoder decoder)
        {
            MonitorAnimate(rtb);
            _dict.GetOrAdd(rtb, new List<RichTextboxDecoder>()).Add(decoder);  
        }
        #endregion
        private static void RtbOnLoaded(object sender, RoutedEventArgs e)
        {
            var rtb = sender as RichTextBox;
            rtb.Loaded -= RtbOnLoaded;
            var sv = CommonWindowBase.FindVisualChild<ScrollViewer>(rtb);
            System.Windows.Media.VisualTreeHelper.GetChildrenCount(rtb);
            if (sv == null)
                return;
            rtb.Unloaded += RtbOnUnloaded;
            // The Tag of the ScrollViewer carries the box so the scroll handler can find its
            // decoder list.
            sv.Tag = rtb;
            _dict.GetOrAdd(rtb, new List<RichTextboxDecoder>());
            sv.ScrollChanged += SvOnScrollChanged;
        }
        private static void SvOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                var sv = sender as ScrollViewer;
                var rtb = sv.Tag as RichTextBox;
                List<RichTextboxDecoder> decoders;
                if (!_dict.TryGetValue(rtb, out decoders))
                    return;
                if (!decoders.Any())
                    return;
                // Example: with a 300-pixel viewport, a decoder counts as visible unless its
                // content ends at or above -50 or starts at or below 350.
                var min = -50;
                var max = sv.ViewportHeight + 50;
                // ToList iterates a copy, so adding a decoder during the loop does not break
                // enumeration.
                foreach (var decoder in decoders.ToList())
                {
                    if (decoder.GetAllImages().Any())
                    {
                        bool isInside = true;
                        var endRect = decoder.ContentEnd.GetCharacterRect(LogicalDirection.Forward);
                        if (endRect.Bottom <= min)
                            isInside = false;
                        else if (decoder.ContentStart.GetCharacterRect(LogicalDirection.Forward).Top >= max)
                            isInside = false;
                        foreach (var image in decoder.GetAllImages())
                        {
                            if (isInside)
                            { if (image.StartAnimate()) { } }
                            else
                                image.StopAnimate();
                        }
                    }
                }
            }
            catch (System.Exception ){ }
        }

        private static void RtbOnUnloaded(object sender, RoutedEventArgs e)
        {
            var rtb = sender as RichTextBox;
            rtb.Unloaded -= RtbOnUnloaded;
            List<RichTextboxDecoder> decoders;
            // After removal the box is hooked again only through a new AddMonitor call, because
            // its Loaded handler was already removed.
            if (_dict.TryRemove(rtb, out decoders))
            {
                decoders.Clear();
                decoders = null;
            }
        }
    }
}
