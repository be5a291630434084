/*
 * Decides whether two questions hold the same content by comparing them field by field. The public
 * QuestionEquals starts the private recursive overload at the top level. That overload checks the
 * shared fields, then the top-level fields, then attachments through IsEqualsAttach, and finally
 * each child question paired by position. Children are compared only on the shared fields plus
 * Sequence. Any mismatch stops further checks and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExamQueCollect.Model.Common;

namespace ExamQueCollect.Extension.Extensions
{
    public static class QuestionExtension
    {
        public static bool QuestionEquals(this QuestionInfo info, QuestionInfo equalsValue)
        {
            return QuestionEquals(info, equalsValue, false);
        }

        /// <summary>
        /// These are the fields shared by parents and children; a QuestionInfo is passed here
        /// directly, so it converts to ChildQuestion.
        /// </summary>
        private static bool QuestionCommonEquals(ChildQuestion info, ChildQuestion equalsValue)
        {
            return info.QuestionType == equalsValue.QuestionType
                   && info.Title == equalsValue.Title
                   && info.AnswerState == equalsValue.AnswerState
                   && info.Answer == equalsValue.Answer
                   && info.Analysis == equalsValue.Analysis
                   && info.OptionNumber == equalsValue.OptionNumber;
        }

        private static bool QuestionEquals(QuestionInfo info, QuestionInfo equalsValue, bool isChild)
        {
            bool isEquals = QuestionCommonEquals(info, equalsValue);
            if (!isEquals)
                return false;

            if (isChild)
            {
                // Child comparison ends here, so the attachments and top-level fields of children
                // are not checked.
                return ((ChildQuestion)info).Sequence == ((ChildQuestion)equalsValue).Sequence;
            }
            else
            {
                isEquals = info.DifficultyLevel == equalsValue.DifficultyLevel
                           && info.ItemType == equalsValue.ItemType
                           && info.ItemTypeId == equalsValue.ItemTypeId
                           && info.Keyword == equalsValue.Keyword
                           && info.SuitableArea == equalsValue.SuitableArea
                           && info.SuitableCourse == equalsValue.SuitableCourse
                           && info.SuitableEducation == equalsValue.SuitableEducation
                           && info.SuitableSchoolType == equalsValue.SuitableSchoolType
                           && info.KnowledgePoint == equalsValue.KnowledgePoint;
                if (isEquals)
                {
                    isEquals = IsEqualsAttach(info, equalsValue);
                }

                if (isEquals)
                {
                    // A null child list counts as empty, so null and empty lists compare equal.
                    // Cast throws if an element is not a QuestionInfo at run time.
                    var children = info.ChildQuestionInfos == null
                        ? new List<QuestionInfo>()
                        : info.ChildQuestionInfos.Cast<QuestionInfo>().ToList();
                    var equalsChildren = equalsValue.ChildQuestionInfos == null
                        ? new List<QuestionInfo>()
                        : equalsValue.ChildQuestionInfos.Cast<QuestionInfo>().ToList();

                    // Children are matched by index, so the same children in a different order
                    // compare unequal.
                    isEquals = children.Count() == equalsChildren.Count();
                    if (isEquals)
                    {
                        //比较子题
                        for (int i = 0; i < children.Count(); i++)
                        {
                            isEquals = QuestionEquals(children[i], equalsChildren[i], true);
                            if (!isEquals)
                                break;
                        }
                    }
                }
                return isEquals;
            }
        }

        /// <summary>
        /// 比较试题的附件是否一样
        /// </summary>
        /// <param name="info"></param>
        /// <param name="equalsValue"></param>
        /// <returns></returns>
        public static bool IsEqualsAttach(this QuestionInfo info, QuestionInfo equalsValue)
        {
            var attachInfos = GetAttachFileNames(info.AttachInfos);
            var equalsAttachInfos = GetAttachFileNames(equalsValue.AttachInfos);
            // Order is ignored, and because Except works on distinct names, duplicates are not
            // matched one for one. For example, names a, a, b and a, b, b both count three and
            // leave nothing after Except, so they compare equal.
            return attachInfos.Count() == equalsAttachInfos.Count() && !attachInfos.Except(equalsAttachInfos).Any();
        }

        private static IEnumerable<string> GetAttachFileNames(IEnumerable<AttachInfo> infos)
        {
            if (infos == null)
                return new List<string>();
            // Select is lazy, so the caller enumerates it twice, once for Count and once for
            // Except.
            return infos.Select(info => info.FileName);
        }
    }
}
