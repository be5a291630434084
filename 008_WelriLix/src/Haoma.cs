/*
 * Holds six numbers in Data. Sort orders them ascending in place and stores them comma-joined in
 * Result.
 */
using System;
using System.Linq;

namespace WelriLix
{
    public class Haoma
    {
        public int Count;
        public string Result;

        public void Sort()
        {
            Array.Sort(Data);
            Result = string.Join(",", Data);
        }

        public int[] Data = new int[6];
    }
}
