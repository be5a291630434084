/*
 * Holds one keyboard shortcut, made of Ctrl/Shift/Alt flags and a WPF Key, or an explicit "no hot
 * key" state. It converts the shortcut to and from storage and display text. KeyDb writes
 * "ctrl|shift|alt|key" with 1/0 flags, so Ctrl+Shift+A becomes "1|1|0|A", or writes "null" when
 * IsNull is set. The KeyDb setter parses that form and falls back to the default passed to the
 * constructor when the text is blank or malformed. HotKeyStr gives the readable form, such as
 * "Ctrl+Shift+A", or "无" when empty.
 */
using System;
using System.Windows.Input;
using WelriLix.Common;

namespace WelriLix.mvc.Common.HotKey
{
    /// <summary>
    /// 热键的值
    /// </summary>
    public class HotKeyValue
    {
        //默认热键
        private HotKeyValue defalutHotKey;

        /// <summary>
        /// 初始化
        /// </summary>
        public HotKeyValue()
        {
            // With no default, giving KeyDb blank or unparsable text reaches the fallback with a
            // null default and throws NullReferenceException.
            defalutHotKey = null;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="hotKeyType">值类型</param>
        /// <param name="defalutHotKey">默认热键</param>
        public HotKeyValue(HotKeyType hotKeyType, HotKeyValue defalutHotKey)
        {
            // This default is what the KeyDb setter copies from when stored text is blank or
            // cannot be parsed.
            this.defalutHotKey = defalutHotKey;
            this.HotKeyType = hotKeyType;
        }

        /// <summary>
        /// Note the parameter order is ctrl, shift, alt. Building a key this way marks it as set,
        /// not empty.
        /// </summary>
        public HotKeyValue(bool isCtrl, bool isShift, bool isAlt, Key key)
        {
            IsCtrl = isCtrl;
            IsAlt = isAlt;
            IsShift = isShift;
            this.Key = key;
            this.IsNull = false;
        }

        /// <summary>
        /// 类型
        /// </summary>
        public HotKeyType HotKeyType { get; set; }

        /// <summary>
        /// 是否为空
        /// </summary>
        public bool IsNull { get; set; }

        /// <summary>
        /// ctrl
        /// </summary>
        public bool IsCtrl { get; set; }

        /// <summary>
        /// alt
        /// </summary>
        public bool IsAlt { get; set; }

        /// <summary>
        /// shift
        /// </summary>
        public bool IsShift { get; set; }

        /// <summary>
        /// 默认热键
        /// </summary>
        public HotKeyValue DefalutHotKey
        {
            get
            {
                return defalutHotKey;
            }
        }

        /// <summary>
        /// 获取设置具体按键
        /// </summary>
        public Key Key { get; set; }

        /// <summary>
        /// 获取或设置数据库值
        /// </summary>
        public string KeyDb
        {
            get
            {
                string valueStr = string.Empty;
                // The literal "null" marks a shortcut the user cleared. The setter treats blank
                // text differently, as "use the default".
                if (IsNull)
                {
                    valueStr = "null";
                    return valueStr;
                }

                KeyConverter converter = new KeyConverter();
                // KeyConverter gives the key's name, e.g. Key.F1 becomes "F1", which the setter
                // turns back into a Key with the same converter.
                var key = converter.ConvertToString(this.Key);

                //1,Ctrl, 2,Shift,3Alt
                valueStr = string.Format("{0}|{1}|{2}|{3}",
                    IsCtrl ? "1" : "0",
                    IsShift ? "1" : "0",
                    IsAlt ? "1" : "0",
                    key
                    );

                return valueStr;
            }
            set
            {
                // Blank or whitespace text means nothing was stored, so the default applies.
                var isDefault = true;
                if (string.IsNullOrWhiteSpace(value))
                {
                    isDefault = true;
                }
                else
                {
                    isDefault = false;
                    // Only IsNull changes here; the flags and Key keep their earlier values.
                    if (value == "null")
                    {
                        this.IsNull = true;
                    }
                    else
                    {
                        // Fewer than four parts throws IndexOutOfRangeException, and an unknown
                        // key name throws from the converter; both fall back to the default. For
                        // "1|0", IsCtrl and IsShift are set before arr[2] throws, and the default
                        // then overwrites them.
                        try
                        {
                            var arr = value.Split('|');
                            IsCtrl = arr[0] == "1";
                            IsShift = arr[1] == "1";
                            IsAlt = arr[2] == "1";

                            KeyConverter converter = new KeyConverter();
                            this.Key = (Key)converter.ConvertFromString(arr[3]);
                        }
                        catch
                        {
                            isDefault = true;
                        }
                    }
                }

                if (isDefault)
                {
                    // Copies IsNull as well, so a default can itself mean "no hot key".
                    IsCtrl = this.defalutHotKey.IsCtrl;
                    IsAlt = this.defalutHotKey.IsAlt;
                    IsShift = this.defalutHotKey.IsShift;
                    IsNull = this.defalutHotKey.IsNull;
                    this.Key = this.defalutHotKey.Key;
                }


            }
        }

        /// <summary>
        /// 获取热键
        /// </summary>
        /// <param name="isCtrl"></param>
        /// <param name="isShift"></param>
        /// <param name="isAlt"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetHotKeyStr(bool isCtrl, bool isShift, bool isAlt, Key key)
        {
            // Modifiers are always ordered Ctrl, Shift, Alt, followed by the key. For example,
            // (true, false, true, Key.S) gives "Ctrl+Alt+S", and no modifiers gives just "S".
            string valueStr = string.Empty;
            if (isCtrl)
            {
                valueStr += "Ctrl+";
            }

            if (isShift)
            {
                valueStr += "Shift+";
            }

            if (isAlt)
            {
                valueStr += "Alt+";
            }

            KeyConverter converter = new KeyConverter();
            var k = converter.ConvertToString(key);

            valueStr += k;
            return valueStr;
        }

        /// <summary>
        /// 已格式化的字符串
        /// </summary>
        public string HotKeyStr
        {
            get
            {
                // A cleared shortcut shows "无" instead of a key name.
                if (this.IsNull)
                {
                    return "无";
                }

                return GetHotKeyStr(IsCtrl, IsShift, IsAlt, Key);
            }
        }

    }
}
