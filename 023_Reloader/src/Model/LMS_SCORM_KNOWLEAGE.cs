/*
 * Holds a SCORM knowledge point's columns as plain auto-properties with no logic; unset ints stay
 * 0, strings stay null and UPLOAD_TIME stays DateTime.MinValue. It shares most column names with
 * LMS_SCORM_COURSE. It adds item reference, index URL, interaction, difficulty, learning-time and
 * type columns, plus IS_DEL and LOCAL_SCORM_ID.
 */
using System;

namespace Reloader.Model
{
    /// <summary>
    /// One row of the LMS_SCORM_KNOWLEAGE table; the local ID is the database's own key.
    /// </summary>
    public class LMS_SCORM_KNOWLEAGE
    {
        /// <summary>
        /// An int key, while LOCAL_ID and LMS_ID are strings, so they cannot be compared directly.
        /// </summary>
        public int ID { get; set; }
        public string LOCAL_ID { get; set; }
        public int LOCAL_UPLOAD_STATE { get; set; }
        public string LOCAL_SCO_PATH { get; set; }
        public string LOCAL_THUMB_PICTURE_PATH { get; set; }
        public string LMS_ID { get; set; }
        public string LMS_SPECIALTY_COURSE_ID { get; set; }
        public int LANGUAGE_TYPE { get; set; }
        public string TITLE { get; set; }
        public string DESCRIPTION { get; set; }
        public string KEYWORD { get; set; }
        public string CONTRIBUTOR { get; set; }
        public string CONTRIBUTOR_UNIT { get; set; }
        public int SUITABLER { get; set; }
        public string CREATOR_PLATFORM_SYS_USER_ID { get; set; }
        public DateTime UPLOAD_TIME { get; set; }
        public int ASSEMBLE_TYPE { get; set; }
        public string OTHER_REQUIRED { get; set; }
        public string TEACH_REQUIRED { get; set; }
        public string VERSION_LIMIT { get; set; }
        public int SOURCE_TYPE { get; set; }
        public int DOWNLOAD_NUMBER { get; set; }
        public int BROWSE_NUMBER { get; set; }
        /// <summary>
        /// FILE_SIZE is a string, so sizes need parsing before arithmetic.
        /// </summary>
        public string FILE_SIZE { get; set; }
        public string SUITABLE_AREA { get; set; }
        public string SUITABLE_DEGREE { get; set; }
        public string SUITABLE_SCHOOL_TYPE { get; set; }
        public int CAN_VISIT { get; set; }
        public int CAN_DOWNLOAD { get; set; }
        public string FS_THUMB_ID { get; set; }
        public int IS_ESSENCE { get; set; }
        public int INTERACTIVE_TYPE { get; set; }
        public int INTERACTIVE_DEGREE { get; set; }
        public string ITEM_REF { get; set; }
        /// <summary>
        /// INDEX_URL and ITEM_REF are independent strings; nothing in this class keeps them
        /// consistent with each other.
        /// </summary>
        public string INDEX_URL { get; set; }
        public int DIFFICULTY { get; set; }
        public int IS_DEL { get; set; }
        public int USER_TYPE { get; set; }
        public string COVERAGE { get; set; }
        public string SUITABLE_COURSE { get; set; }
        /// <summary>
        /// DURATION_LEARNING_TIME and TYPICAL_LEARNING_TIME are plain ints and carry no unit in
        /// their type.
        /// </summary>
        public int DURATION_LEARNING_TIME { get; set; }
        public int TYPICAL_LEARNING_TIME { get; set; }
        public string LMS_RESOURCE_TYPE_ID { get; set; }
        public int COLLECTION_NUMBER { get; set; }
        public int TEACHER_CAN_DOWNLOAD { get; set; }
        public int STU_CAN_DOWNLOAD { get; set; }
        public string KNOWLEAGE_TYPE { get; set; }
        public string LMS_SPECIALTY { get; set; }
        public string LMS_SPECIALTY_TYPE { get; set; }
        /// <summary>
        /// An int of the same type as LMS_SCORM_COURSE.ID and LMS_SCORM_CHAPTER.LOCAL_SCORM_ID,
        /// while LOCAL_ID is a string.
        /// </summary>
        public int LOCAL_SCORM_ID { get; set; }
        public string LOCAL_USER_ID { get; set; }
    }
}
