/*
 * Exposes an OtherPropertyInfo record to bindings as pairs of properties: a value (keyword,
 * suitable course, knowledge point, area, school type, education) and a flag telling whether that
 * value changed. Every property reads and writes straight through to the wrapped record, so edits
 * land in the same instance the caller passed in. A setter returns early when the new value equals
 * the stored one and otherwise raises PropertyChanged. Setting a value does not touch its flag and
 * setting a flag does not touch its value; each pair member is set on its own.
 */
using ExamQueCollect.Model.Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;

namespace ExamQueCollect.ViewModel.CommonModels
{
    /// <summary>
    /// 为了显示OtherPorpertyInfo数据
    /// </summary>
    public class OtherPropertyInfoModel:ViewModelBase
    {
        /// <summary>
        /// Starts with a new empty record so that every getter has an object to read from.
        /// </summary>
        public OtherPropertyInfoModel()
        {
            OtherPropertyInfo = new OtherPropertyInfo();
        }
        //通过OtherPropertyInfo信息模型来构造视图对应模型
        public OtherPropertyInfoModel(OtherPropertyInfo info)
        {
            // Stores the given record itself, not a copy; later edits through this model change
            // that object.
            OtherPropertyInfo = info;
        }
        /// <summary>
        /// Replacing the record raises no notification, so bindings are not told that every
        /// property now reads from a different record.
        /// </summary>
        public OtherPropertyInfo OtherPropertyInfo
        {
            get;set;
        }
        /// <summary>
        /// 关键字是否改变过
        /// </summary>
        public bool IsChangeKeyword
        {
            get
            {
                return OtherPropertyInfo.IsChangeKeyword;
            }
            set
            {
                // The equality check keeps bindings from receiving a change event when a value is
                // written back unchanged.
                if (OtherPropertyInfo.IsChangeKeyword == value)
                    return;
                OtherPropertyInfo.IsChangeKeyword = value;
                // Raises only IsChangeKeyword; Keyword itself is not announced with it.
                this.RaisePropertyChanged(() => IsChangeKeyword);
            }
        }
        /// <summary>
        /// 关键字
        /// </summary>
        public string Keyword
        {
            get
            {
                return OtherPropertyInfo.Keyword;
            }
            set
            {
                // Strings are compared with ==, which is ordinal and case-sensitive, so "Math"
                // replacing "math" counts as a change.
                if (OtherPropertyInfo.Keyword == value)
                    return;
                // Writing Keyword leaves IsChangeKeyword as it is; the flag has to be set
                // separately if needed.
                OtherPropertyInfo.Keyword = value;
                this.RaisePropertyChanged(() => Keyword);
            }
        }
        /// <summary>
        /// 适应的课程是否改变过
        /// </summary>
        public bool IsChangeSuitableCourse
        {
            get
            {
                return OtherPropertyInfo.IsChangeSuitableCourse;
            }
            set
            {
                if (OtherPropertyInfo.IsChangeSuitableCourse == value)
                    return;
                // Like the other flags, this is stored on the record and read back from it, so a
                // record built elsewhere with the flag already true shows as true here.
                OtherPropertyInfo.IsChangeSuitableCourse = value;
                this.RaisePropertyChanged(() => IsChangeSuitableCourse);
            }
        }
        /// <summary>
        /// 试题适应课程
        /// </summary>
        public string SuitableCourse
        {
            get
            {
                return OtherPropertyInfo.SuitableCourse;
            }
            set
            {
                if (OtherPropertyInfo.SuitableCourse == value)
                    return;
                // Null is stored like any other value; moving between null and text raises a
                // change, but null to null does not.
                OtherPropertyInfo.SuitableCourse = value;
                this.RaisePropertyChanged(() => SuitableCourse);
            }
        }
        /// <summary>
        /// 知识点是否修改
        /// </summary>
        public bool IsChangeKnowledgePoint
        {
            get
            {
                return OtherPropertyInfo.IsChangeKnowledgePoint;
            }
            set
            {
                if (OtherPropertyInfo.IsChangeKnowledgePoint == value)
                    return;
                OtherPropertyInfo.IsChangeKnowledgePoint = value;
                this.RaisePropertyChanged(() => IsChangeKnowledgePoint);
            }
        }
        /// <summary>
        /// 知识点
        /// </summary>
        public string KnowledgePoint
        {
            get
            {
                return OtherPropertyInfo.KnowledgePoint;
            }
            set
            {
                if (OtherPropertyInfo.KnowledgePoint == value)
                    return;
                // The knowledge point is kept as a single string; this model does no splitting or
                // validation of it.
                OtherPropertyInfo.KnowledgePoint = value;
                this.RaisePropertyChanged(() => KnowledgePoint);
            }
        }
        /// <summary>
        /// 适应地区是否修改过
        /// </summary>
        public bool IsChangeSuitableArea
        {
            get
            {
                return OtherPropertyInfo.IsChangeSuitableArea;
            }
            set
            {
                if (OtherPropertyInfo.IsChangeSuitableArea == value)
                    return;
                OtherPropertyInfo.IsChangeSuitableArea = value;
                this.RaisePropertyChanged(() => IsChangeSuitableArea);
            }
        }
        /// <summary>
        /// 适应地区
        /// </summary>
        public string SuitableArea
        {
            get
            {
                return OtherPropertyInfo.SuitableArea;
            }
            set
            {
                if (OtherPropertyInfo.SuitableArea == value)
                    return;
                // As with every value here, the area is written into the shared record before the
                // change event fires, so handlers read the new value.
                OtherPropertyInfo.SuitableArea = value;
                this.RaisePropertyChanged(() => SuitableArea);
            }
        }
        /// <summary>
        /// 适应学校类型是否修改过
        /// </summary>
        public bool IsChangeSuitableSchoolType
        {
            get
            {
                return OtherPropertyInfo.IsChangeSuitableSchoolType;
            }
            set
            {
                if (OtherPropertyInfo.IsChangeSuitableSchoolType == value)
                    return;
                OtherPropertyInfo.IsChangeSuitableSchoolType = value;
                this.RaisePropertyChanged(() => IsChangeSuitableSchoolType);
            }
        }
        /// <summary>
        /// 适应学校类型
        /// </summary>
        public string SuitableSchoolType
        {
            get
            {
                return OtherPropertyInfo.SuitableSchoolType;
            }
            set
            {
                if (OtherPropertyInfo.SuitableSchoolType == value)
                    return;
                // Same pattern as the other values: equal input is ignored, anything else is
                // stored and announced under this property's name only.
                OtherPropertyInfo.SuitableSchoolType = value;
                this.RaisePropertyChanged(() => SuitableSchoolType);
            }
        }
        /// <summary>
        /// 适应的年级是否修改
        /// </summary>
        public bool IsChangeSuitableEducation
        {
            get
            {
                return OtherPropertyInfo.IsChangeSuitableEducation;
            }
            set
            {
                if (OtherPropertyInfo.IsChangeSuitableEducation == value)
                    return;
                OtherPropertyInfo.IsChangeSuitableEducation = value;
                this.RaisePropertyChanged(() => IsChangeSuitableEducation);
            }
        }
        /// <summary>
        /// 适应年级
        /// </summary>
        public string SuitableEducation
        {
            get
            {
                return OtherPropertyInfo.SuitableEducation;
            }
            set
            {
                if (OtherPropertyInfo.SuitableEducation == value)
                    return;
                // Writing the education value leaves IsChangeSuitableEducation unchanged.
                OtherPropertyInfo.SuitableEducation = value;
                this.RaisePropertyChanged(() => SuitableEducation);
            }
        }
    }
}
