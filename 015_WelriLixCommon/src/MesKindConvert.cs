/*
 * Converts MesKind values to hash-prefixed markers such as #FONT and back. ToString maps seven
 * named members through a switch and uses the enum's own name for anything else, and ToEnum scans
 * all enum names, returning the first whose ToString output equals the input exactly. Unlike
 * ChatMesTypeConvert.ToEnum, the plain member name is not accepted for mapped members, so "Font"
 * gives Error.
 */
using System;

namespace WelriLix.Common
{
    public static class MesKindConvert
    {
        static string font = "#FONT";
        static string face = "#FACE";
        static string image = "#IMAGE";
        /// <summary>
        /// Differs from image only by a leading newline, so ToEnum needs the newline too: "#IMAGE"
        /// gives Image, "\n#IMAGE" gives ImageNewLine.
        /// </summary>
        static string imageNewLine = "\n#IMAGE";
        static string file = "#FILE";
        static string shake = "#SHAKE";
        static string error = "#ERROR";

        public static string ToString(MesKind kind)
        {
            string result =  string.Empty;
            switch (kind)
            {
                case MesKind.Font:
                    result = MesKindConvert.font;
                    break;
                case MesKind.Face:
                    result = MesKindConvert.face;
                    break;
                case MesKind.Image:
                    result = MesKindConvert.image;
                    break;
                case MesKind.ImageNewLine:
                    result = MesKindConvert.imageNewLine;
                    break;
                case MesKind.File:
                    result = MesKindConvert.file;
                    break;
                case MesKind.Shake:
                    result = MesKindConvert.shake;
                    break;
                case MesKind.Error:
                    result = MesKindConvert.error;
                    break;
                default:
                    result = kind.ToString();
                    break;
            }
            return result;
        }

        public static MesKind ToEnum(string kindName)
        {
            // Unmatched input, null included, returns Error, the same value that the marker #ERROR
            // gives.
            MesKind result = MesKind.Error;
            
            Type kindType = typeof(MesKind);

            foreach (string name in Enum.GetNames(kindType))
            {
                MesKind kind = (MesKind)Enum.Parse(kindType, name);
                if (MesKindConvert.ToString(kind) == kindName)
                {
                    result = kind;
                    break;
                }
            }
            return result;
        }
    }
}
