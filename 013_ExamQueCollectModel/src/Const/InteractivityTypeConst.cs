/*
 * Holds three compile-time string constants, one label per interactivity type.
 */
namespace ExamQueCollect.Model.Const
{
    internal class InteractivityTypeConst
    {
        public const string Active="主动型";
        public const string Commentary="解说型";
        public const string Blend="混合型";
    }
}
