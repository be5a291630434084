/*
 * Defines named integer constants from 1 to 13 in one class; nothing in this class attaches a
 * meaning to any value.
 */
namespace WelriLix.Common
{
    public class ActionData
    {
        public const int ONE = 1;
        public const int TWO = 2;
        public const int THREE = 3;
        public const int FOUR = 4;
        public const int FIVE = 5;
        public const int SIX = 6;
        public const int SERVEN = 7;
        public const int EIGHT = 8;
        public const int NINE = 9;
        public const int TEN = 10;
        public const int ELEVEN = 11;
        public const int TWELVE = 12;
        public const int THIRTEEN = 13;
    }
}
