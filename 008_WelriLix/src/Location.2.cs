/*
 * Supplies fixed window placement values: left and top are both 12, while width and height are
 * read from the desktop work area through SystemParameters on every access.
 */
using System.Windows;

namespace WelriLix
{
  internal class Location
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
