/*
 * Holds a document resource's columns as plain auto-properties with no logic. Each value keeps its
 * type's default until set: 0 for the int counters and flags, null for the strings, and
 * DateTime.MinValue for UPLOAD_TIME.
 */
using System;

namespace Reloader.Model
{
    /// <summary>
    /// One row of the LMS_RESOURCE_DOC table; the local ID is the database's own key.
    /// </summary>
    public class LMS_RESOURCE_DOC
    {
        /// <summary>
        /// ID is an int while LOCAL_ID and LMS_ID are strings, so these keys cannot be compared
        /// without conversion.
        /// </summary>
        public int ID { get; set; }
        public string LOCAL_ID { get; set; }
        /// <summary>
        /// LOCAL_SOURCE_TYPE and SOURCE_TYPE are two separate int columns; setting one leaves the
        /// other unchanged.
        /// </summary>
        public int LOCAL_SOURCE_TYPE { get; set; }
        public int LOCAL_UPLOAD_STATE { get; set; }
        public string LOCAL_RESOURCE_PATH { get; set; }
        public string LOCAL_THUMB_PICTURE_PATH { get; set; }
        public string LMS_ID { get; set; }
        public string LMS_SPECIALTY_COURSE_ID { get; set; }
        public string LMS_RESOURCE_TYPE_ID { get; set; }
        public string LMS_RESOURCE_MATERIAL_TYPE_ID { get; set; }
        public string TITLE { get; set; }
        public string DESCRIPTION { get; set; }
        public string KEYWORD { get; set; }
        public string CONTRIBUTOR { get; set; }
        public string CONTRIBUTOR_UNIT { get; set; }
        public string PLATFORM_SYS_USER_ID { get; set; }
        public DateTime UPLOAD_TIME { get; set; }
        public int IS_DEL { get; set; }
        public string SUITABLE_SCHOOL { get; set; }
        public string SUITABLE_EDUCATION { get; set; }
        public string SUITABLE_COURSE { get; set; }
        public string SUITABLE_AREA { get; set; }
        /// <summary>
        /// FILE_SIZE is a string, so any size arithmetic needs a parse first.
        /// </summary>
        public string FILE_SIZE { get; set; }
        public int DOWNLOAD_NUMBER { get; set; }
        public int VIEW_NUMBER { get; set; }
        public int COLLECTION_NUMBER { get; set; }
        public int PERMISSION_STATUS { get; set; }
        public int IS_BOUTIQUE { get; set; }
        public string FS_THUMB_ID { get; set; }
        public int SOURCE_TYPE { get; set; }
        public int TEACHER_CAN_DOWNLOAD { get; set; }
        public int STU_CAN_DOWNLOAD { get; set; }
        public string LMS_SPECIALTY { get; set; }
        public string LMS_SPECIALTY_TYPE { get; set; }
    }
}
