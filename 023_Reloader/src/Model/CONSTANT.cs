using System.Collections.Generic;

namespace Reloader.Model
{
    /// <summary>
    /// Program-wide state: the settings read at start, the logged-in user and the course chosen in
    /// the tree, and the SCORM namespaces the manifest reader compares against.
    /// </summary>
    public static class CONSTANT
    {
        public static string connectionString;

        public static User currentUser = new User();

        public static string currentSelectCourseID;
        public static string currentCourseName;
        public static string Specialty;
        public static string SpecialtyType;

        /// <summary>
        /// AppConfig.xml isDrareren = 1: course mode
        /// </summary>
        public static bool isDrareren;
        /// <summary>
        /// AppConfig.xml isDrareren = 2: cloud resource mode
        /// </summary>
        public static bool isCloudResource;
        /// <summary>
        /// Messenger start with mode "1"
        /// </summary>
        public static bool isYnedut;
        public static bool isAutoLogin;
        public static bool IsMessageLogin;

        public static string UserName;
        public static string UserPassWord;
        public static string ServerUrl;
        public static string V8ServerUrl;
        public static string LocalFsAddress;

        public static string userAppDirectory;
        public static string userAppDataDirectory;

        public static DocumentConfigInfo DocumentConfigInfo;

        /// <summary>
        /// LOM elements written with the "imsmd" prefix
        /// </summary>
        public static string lomXmlns = "http://www.imsglobal.org/xsd/imsmd_rootv1p2p1";
        public static string manifstXmlns = "http://www.imsproject.org/xsd/imscp_rootv1p1p2";

        /// <summary>
        /// SCORM 1.2: manifest, lom, xsi, adlcp, identifier, schemaLocation
        /// </summary>
        public static string[] Xmlns12 =
        {
            "http://www.imsproject.org/xsd/imscp_rootv1p1p2",
            "http://www.imsglobal.org/xsd/imsmd_rootv1p2p1",
            "http://www.w3.org/2001/XMLSchema-instance",
            "http://www.adlnet.org/xsd/adlcp_rootv1p2",
            "",
            "http://www.imsproject.org/xsd/imscp_rootv1p1p2 imscp_rootv1p1p2.xsd http://www.imsglobal.org/xsd/imsmd_rootv1p2p1 imsmd_rootv1p2p1.xsd http://www.adlnet.org/xsd/adlcp_rootv1p2 adlcp_rootv1p2.xsd"
        };

        /// <summary>
        /// SCORM 2004: manifest, lom, xsi, adlcp, imsss, adlseq, adlnav, identifier, schemaLocation
        /// </summary>
        public static string[] Xmlns2004 =
        {
            "http://www.imsglobal.org/xsd/imscp_v1p1",
            "http://ltsc.ieee.org/xsd/LOM",
            "http://www.w3.org/2001/XMLSchema-instance",
            "http://www.adlnet.org/xsd/adlcp_v1p3",
            "http://www.imsglobal.org/xsd/imsss",
            "http://www.adlnet.org/xsd/adlseq_v1p3",
            "http://www.adlnet.org/xsd/adlnav_v1p3",
            "",
            "http://www.imsglobal.org/xsd/imscp_v1p1 imscp_v1p1.xsd http://www.adlnet.org/xsd/adlcp_v1p3 adlcp_v1p3.xsd http://www.adlnet.org/xsd/adlseq_v1p3 adlseq_v1p3.xsd http://www.adlnet.org/xsd/adlnav_v1p3 adlnav_v1p3.xsd http://www.imsglobal.org/xsd/imsss imsss_v1p0.xsd"
        };
    }
}
