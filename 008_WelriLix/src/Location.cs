/*
 * Supplies static window geometry: a fixed 12-unit left and top offset, and a width and height
 * read from the desktop work area each time they are asked for.
 */
using System.Windows;

namespace WelriLix
{
    class Location
    {
        public static double WindowLeft
        {
            get
            {
                return 12;
            }
        }

        public static double WindowTop
        {
            get
            {
                return 12;
            }
        }

        public static double WindowWidth
        {
            get
            {
               return SystemParameters.WorkArea.Width;
            }
        }

        public static double WindowHeight
        {
            get
            {
                return SystemParameters.WorkArea.Height;
            }
        }
    }
}
