/*
 * Turns a string into pinyin search keys. ConvertToPinYin collects, for each character, the
 * distinct toneless readings and their first letters, then builds every combination of full
 * readings followed by every combination of initials. ConvertToPinYinContainSelf puts the lowered
 * input in front of those keys. Each polyphonic character multiplies the number of results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.International.Converters.PinYinConverter;

namespace WelriLix.Common.Common
{
    /// <summary>
    /// 汉字转拼音
    /// </summary>
    public sealed class ChnToPinyinHelper
    {
        /// <summary>
        /// 将汉字转换为拼音。会取拼音的首字母和整个拼音作为元素返回.存在多音词的情况。
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static IEnumerable<string> ConvertToPinYin(string str)
        {
            // One inner list per input character, in input order; GetPinYin later combines them
            // position by position.
            List<List<string>> pinyinArray = new List<List<string>>();//每个汉字对应多个拼音
            List<List<string>> shouziPinYinArray = new List<List<string>>();//每个汉字对应多个拼音的首字母
            // The sets are shared across loop passes and remove readings that differ only in tone;
            // they are copied into new lists before the next pass clears them.
            HashSet<string> pinyins = new HashSet<string>();//拼音
            HashSet<string> shouziPinYins = new HashSet<string>();//拼音首字母

            //遍历字符串，取每个字的多音词
            foreach (char item in str.ToCharArray())
            {
                pinyins.Clear();
                shouziPinYins.Clear();
                //判断是否是汉字或者特殊的汉字代码点范围。如是才计算拼音
                if (ChineseChar.IsValidChar(item))
                {
                    ChineseChar chineseChar = new ChineseChar(item);
                    //计算每个字的所有拼音，放到数组中去
                    foreach (string pinyin in chineseChar.Pinyins)
                    {
                        if (!string.IsNullOrEmpty(pinyin))
                        {
                            // Readings carry a trailing tone digit, so "ZHONG1" is lowered to
                            // "zhong1", cut to "zhong" with the initial "z".
                            var item2 = pinyin.ToLower();
                            //去掉末尾的声调
                            pinyins.Add(item2.Substring(0, pinyin.Length - 1));
                            shouziPinYins.Add(item2.Substring(0, 1));
                        }
                    }
                }
                else
                {
                    //不是的话，表示汉字拼音等于其自身
                    pinyins.Add(item.ToString());
                    shouziPinYins.Add(item.ToString());
                }
                //去重，存储
                pinyinArray.Add(pinyins.ToList());
                shouziPinYinArray.Add(shouziPinYins.ToList());
            }
            pinyins.Clear();
            shouziPinYins.Clear();
            // A null str throws at ToCharArray, and an empty str yields an empty sequence.
            return (GetPinYin(pinyinArray).Concat(GetPinYin(shouziPinYinArray)));
        }

        public static IEnumerable<string> ConvertToPinYinContainSelf(string str)
        {
            // This is an iterator, so the guard runs on enumeration; null, empty or
            // whitespace-only input yields nothing, not even itself.
            if (string.IsNullOrWhiteSpace(str)) yield break;
            yield return str.ToLower();//自身
            foreach (var item in ConvertToPinYin(str))
            {
                yield return item;
            }
        }

        /// <summary>
        /// 实现多音词的组合。
        /// </summary>
        /// <param name="lstItems"></param>
        /// <returns></returns>
        private static IEnumerable<string> GetPinYin(IEnumerable<List<string>> lstItems)
        {
            // Builds a cartesian product lazily: lists [a, b] then [c, d] give "ac", "ad", "bc",
            // "bd". No lists gives an empty sequence.
            IEnumerable<string> items = null;
            foreach (var item in lstItems)
            {
                if (items == null)
                {
                    items = item;
                }
                else
                {
                    //两个数组相乘，形如：qi*chao
                    items = items.SelectMany(
                        str => item, (str, item2) =>
                            str + item2);
                }
            }
            return items ?? Enumerable.Empty<string>();
        }
    }
}
