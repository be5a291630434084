/*
 * When btncalc is clicked, calc draws 1000 values from a fixed pool of 17 numbers and groups them
 * into sets of six with no repeats inside a set. Each full set is summed. Sets totalling exactly
 * 86 are stored as text in outputlist, and the rest go into outputlist2 as sorted Haoma objects.
 * round does each single draw: it reads input2 and randlist from calc and shrinks input2 so the
 * set cannot repeat a value. After each set, calc resets input2 to the full pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace WelriLix
{
    /// <summary>
    /// Win3xaml.xaml 的交互逻辑
    /// </summary>
    public partial class Win3xaml : Window
    {
        private List<int> input2;
        private Random _random = new Random();
        /// <summary>
        /// Total number of draws per calc. 1000 / 6 gives 166 full sets, and the last 4 draws are
        /// never summed.
        /// </summary>
        private int count = 1000;
        int total = 86;
        List<int> inputlist = new List<int>() { 2, 5, 9, 11, 6, 14, 22, 15, 17, 7, 18, 19, 21, 26, 16, 31, 32 };
        List<string> outputlist = new List<string>();
        List<Haoma> outputlist2 = new List<Haoma>();
        List<int> randlist = new List<int>();
        public Win3xaml()
        {
            InitializeComponent();
        }

        private void btncalc_Click(object sender, RoutedEventArgs e)
        {
            calc();
        }

        private void calc()
        {
            // round never changes the list it is given but replaces input2 with a shrunk copy, so
            // inputlist keeps all 17 values.
            input2 = inputlist;
            randlist.Clear();
            int i = 0;
            int sizet = 6;
            Haoma hao = new Haoma();
            do
            {
                int r2 = round(input2);
                randlist.Add(r2);
                if (i % sizet == 0)
                {
                    hao = new Haoma();
                }
                hao.Data[i % sizet] = r2;
                Console.WriteLine(i.ToString() + "### r->" + r2.ToString() + " , " + randlist.Count.ToString());

                if (randlist.Count == sizet)
                {
                    int cc = 0;
                    for (int m = 0; m < sizet; m++)
                    {
                        cc += randlist[m];
                    }
                    hao.Count = cc;
                    hao.Sort();
                    Console.WriteLine(i.ToString() + "#" + sizet + "## cc->" + cc.ToString());
                    // For example, the draws 32,31,2,5,9,7 sum to 86 and go to outputlist as
                    // "32,31,2,5,9,7," in draw order, because Sort only reorders hao.Data.
                    if (cc == total)
                    {
                        outputlist.Add(Tostring2(randlist));
                    }
                    else
                    {
                        outputlist2.Add(hao);
                    }
                    randlist.Clear();
                    input2 = inputlist;
                }
                i++;
            } while (i < count);
            Console.WriteLine("Result=" + outputlist?.ToString());
            Console.WriteLine("###unResult=" + outputlist2?.ToString());
        }
        /// <summary>
        /// Appends every value followed by a comma, so [1,2] becomes "1,2," and an empty list gives
        /// an empty string.
        /// </summary>
        private string Tostring2(List<int> aa)
        {
            int i = 0;
            int size = aa.Count;
            StringBuilder sbb = new StringBuilder();
            for (i = 0; i < size; i++)
            {
                sbb.Append(aa[i] + ",");

            }
            return sbb.ToString();
        }
        private int round(List<int> pt2)
        {
            List<int> input3 = new List<int>();
            for (int i = 0; i < pt2.Count; i++)
            {
                input3.Add(pt2[i]);
            }
            int retval;
            do
            {
                // The index is drawn over the copy's length, which equals pt2's, and the draw
                // repeats until the value is not already in the current set.
                int index = _random.Next(0, input3.Count);
                retval = pt2[index];
            }
            while (randlist.Contains(retval));

            // 去掉已经选中的
            input3.Remove(retval);
            input2 = input3.ToList();
            return retval;
        }

    }
}
