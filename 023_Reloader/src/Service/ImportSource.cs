/*
 * Imports learning content into the local database on a background thread. It handles SCORM
 * packages read from their imsmanifest XML, folders of HTML content stored as SCO or website
 * resources, and single document files. Each import method returns at once for an empty list;
 * otherwise it starts a new thread stored in t1, fills model records with course, specialty and
 * user values from CONSTANT, inserts them through the data-access classes, and reports results or
 * errors through the caller's callbacks. importSco and importWeb share getHtmlIndexFile to pick a
 * folder's entry page. IsThreadRun and StopThread act on whichever thread was started last.
 */
using CommonLib;
using Reloader.Common;
using Reloader.DAL;
using Reloader.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Reloader.Service
{
    public class ImportSource
    {
        /// <summary>
        /// Progress callback used only by importImsmanifest, which calls it without a null check,
        /// so it must be assigned first. A null value throws inside the worker thread and ends up
        /// in errorMsg. The first argument is 0 for status messages and 1 after each stored
        /// knowledge point or chapter, the second is the precomputed total, and the flag is true
        /// only in the final call.
        /// </summary>
        public Action<int, int, string, bool> M_Action_Progress;
        private Thread t1;
        /// <summary>
        /// Cancellation source paired with uploadCT; Init and ResetCancelllationToken both read the
        /// token from whichever source is current, keeping the two in step.
        /// </summary>
        private CancellationTokenSource uploadCTS = new CancellationTokenSource();
        private CancellationToken uploadCT;
        /// <summary>
        /// Copies the token of the source created with the field initializer; until this runs,
        /// uploadCT holds the default token.
        /// </summary>
        public void Init()
        {
            uploadCT = uploadCTS.Token;

        }
        /// <summary>
        /// 导入课件
        /// </summary>
        public void importImsmanifest(List<LMS_SCORM_COURSE> needImporScormList,Action<string, bool> updateStatus, Action<string, string> errorMsg)
        {
            //如果没有需要导入的课件数据直接退出
            if (needImporScormList.Count <= 0) {
                return;
            }
            // Every argument is captured by this lambda, and all callbacks run on this worker
            // thread rather than the UI thread. t1 is overwritten, so any earlier import thread is
            // no longer reachable through it.
            t1 = new Thread(() =>
            {
                // Declared outside the try so the catch can tell errorMsg which course failed; it
                // stays empty if the failure happens in the counting pass, before any course
                // starts.
                string id = string.Empty;
                try
                {
                    // First pass parses every manifest only to total the chapters and resource
                    // nodes, giving the progress bar its maximum. For example, two packages with 3
                    // chapters and 5 resource nodes each give maxProgress = 16. The later loop
                    // reports one step per knowledge point and one per chapter.
                    int maxProgress = 0;
                    M_Action_Progress(0, maxProgress, "正在从ImsManifest统计数据量...", false);
                    foreach (LMS_SCORM_COURSE item in needImporScormList) {
                        var doc = ImsManifestHelper.parseXML(item.LOCAL_SCORM_PATH);
                        var ns = ImsManifestHelper.parseImsmanifestXMLNamespace(doc);
                        maxProgress += ImsManifestHelper.getImsmanifestCourseOrganize(doc, ns).Count;
                        maxProgress += ImsManifestHelper.getImsmanifestResourceNodeCount(doc, ns);
                    
                    }
                   
                    // Second pass parses each manifest again from LOCAL_SCORM_PATH and writes its
                    // knowledge points first, then its chapters.
                    foreach (LMS_SCORM_COURSE item in needImporScormList)
                    {
                        // The data-access objects are created fresh for each course.
                        LibBase libBase = new LibBase();
                        dLMS_SCORM_COURSE dLMS_SCORM_COURSE = new dLMS_SCORM_COURSE();
                        dLMS_SCORM_KNOWLEAGE dLMS_SCORM_KNOWLEAGE = new dLMS_SCORM_KNOWLEAGE();
                        dLMS_SCORM_CHAPTER dLMS_SCORM_CHAPTER = new dLMS_SCORM_CHAPTER();
                        var imspath = item.LOCAL_SCORM_PATH;
                        var doc = ImsManifestHelper.parseXML(imspath);
                        var ns = ImsManifestHelper.parseImsmanifestXMLNamespace(doc);
                        // updateStatus is called with false before this course's records are
                        // written and with true after all of them are. If an exception occurs in
                        // between, the false state remains and errorMsg receives this id.
                        id = item.ID.ToString();
                        updateStatus(id, false);

                        M_Action_Progress(0, maxProgress, $"当前导入课件《{item.TITLE}》,正在从ImsManifest提取数据...", false);

                        List<LMS_SCORM_KNOWLEAGE> LmsScormKnowleages = ImsManifestHelper.getImsmanifestLearningObject(doc, ns);
                        List<LMS_SCORM_CHAPTER> LmsScormChapters = ImsManifestHelper.getImsmanifestCourseOrganize(doc, ns);

                        foreach (LMS_SCORM_KNOWLEAGE obj in LmsScormKnowleages)
                        {
                            // INDEX_URL in the manifest uses forward slashes, so they are turned
                            // into the system's separators before joining it to the manifest folder.
                            // The folder of the resulting file becomes the SCO path, and only the
                            // file name is kept in INDEX_URL further down.
                            var indexHtmlPath = Path.Combine(Path.GetDirectoryName(imspath), obj.INDEX_URL.Replace('/', Path.DirectorySeparatorChar));//需要动态从节点中得到相对路径
                            // The SCO path is the folder that holds the entry file, so the whole
                            // folder is measured for FILE_SIZE.
                            obj.LOCAL_SCO_PATH = Path.GetDirectoryName(indexHtmlPath);
                            // The size stays "0" when that folder does not exist on disk, rather
                            // than failing the import.
                            obj.FILE_SIZE = "0";
                            if (Directory.Exists(obj.LOCAL_SCO_PATH))
                            {
                                obj.FILE_SIZE = libBase.GetDirectoryLength(obj.LOCAL_SCO_PATH).ToString();
                            }
                            //去除根目录路径，只保留相对路径
                            obj.INDEX_URL = Path.GetFileName(indexHtmlPath);
                            //这个需要导入时才能知道
                            obj.LOCAL_SCORM_ID = item.ID;
                            //以下是从脚本守候带入的系统登录信息
                            obj.LMS_SPECIALTY_COURSE_ID = CONSTANT.currentSelectCourseID;
                            obj.LOCAL_USER_ID = CONSTANT.currentUser.M_ID;
                            Console.WriteLine(obj.LOCAL_SCO_PATH);
                           
                            dLMS_SCORM_KNOWLEAGE.Add(obj);
                             M_Action_Progress(1, maxProgress, $"当前导入课件《{item.TITLE}》,正在导入知识点元数据...", false);

                        }
                        foreach (LMS_SCORM_CHAPTER obj in LmsScormChapters)
                        {
                            // Chapters whose parent is the course's LOCAL_ID are top-level, and
                            // their parent is rewritten to the course's database ID. For example,
                            // with LOCAL_ID "abc" and ID 42, a parent of "abc" becomes "42".
                            // Deeper chapters keep the parent ids read from the manifest.
                            if (obj.CHAPTER_PAREN_ID == item.LOCAL_ID)
                            {
                                obj.CHAPTER_PAREN_ID = item.ID.ToString();
                            }
                            // Every chapter, at any depth, is tied to the course through
                            // LOCAL_SCORM_ID.
                            obj.LOCAL_SCORM_ID = item.ID;
                            Console.WriteLine(obj.CHAPTER_NAME);
                            dLMS_SCORM_CHAPTER.CourseOrgnize_InsertNode(obj);
                            M_Action_Progress(1, maxProgress, $"当前导入课件《{item.TITLE}》,正在导入课件章节数据...", false);
                        }
                        updateStatus(id ,true);
                    }
                    // Waits 1.4 seconds after the last course before sending the final call with
                    // the done flag set to true.
                    Thread.Sleep(1400);
                    M_Action_Progress(1, maxProgress, $"全部SCORM课件已经导入",true);
                }
                catch (Exception ex)
                {
                    //导入的时候出现错误，主要是更新导入状态的时候出现的，这里还原状态导入
                    errorMsg($"导入时出现错误:{ex.Message}",id);
                    // The exception ends the whole import, so courses after the failing one are
                    // not processed. Records already inserted stay in the database.
                    LogHelper.WriteLog(typeof(ImportSource), ex);
                }
            });
            // Start returns immediately, so importImsmanifest returns before any data is imported.
            t1.Start();
        }

        //导入转库中SCO资源
        public void importSco(List<string> scoFolderPathList, Action<LMS_SCORM_KNOWLEAGE> updateStatus, Action<string> errorMsg) {
            //如果没有需要导入的课件数据直接退出
            if (scoFolderPathList.Count <= 0)
            {
                return;
            }
            t1 = new Thread(() =>
            {

                try
                {
                    LibBase libBase = new LibBase();
                    dLMS_SCORM_KNOWLEAGE dLMS_SCORM_KNOWLEAGE = new dLMS_SCORM_KNOWLEAGE();
                    // A single record instance is reused for every folder. Each field is
                    // reassigned and ID is set after Add, so the callback receives the same object
                    // every time, and its values change once the next folder is processed.
                    LMS_SCORM_KNOWLEAGE LMS_SCORM_KNOWLEAGE = new LMS_SCORM_KNOWLEAGE();
                    dBASE_DATA dBASE_DATA = new dBASE_DATA();
                    foreach (string folderPath in scoFolderPathList)
                    {
                        List<string> htmlFileList = new List<string>();
                        htmlFileList = libBase.GetHtmlFileListFromFolder(folderPath);

                        // Folders with no HTML file are skipped silently, without a callback.
                        if (htmlFileList.Count <= 0)
                        {
                            continue;
                        }
                        //如果此文件已经在数据库中存在则跳过
                        if (dLMS_SCORM_KNOWLEAGE.SelectByPathAndCourseId(folderPath,CONSTANT.currentSelectCourseID, CONSTANT.currentUser.M_ID).Rows.Count > 0)
                        {
                            continue;
                        }
                        // Only the chosen entry file's name goes into INDEX_URL; the folder itself
                        // is kept in LOCAL_SCO_PATH.
                        string targetFilePath = getHtmlIndexFile(htmlFileList);

                        //执行到这里已经由了这个index文件了，可以解析sco数据并入库
                        //解析获得的SCO章节的xml的信息
                        LMS_SCORM_KNOWLEAGE.LOCAL_ID = "";
                        LMS_SCORM_KNOWLEAGE.LMS_ID = "";
                        LMS_SCORM_KNOWLEAGE.LMS_SPECIALTY_COURSE_ID = CONSTANT.currentSelectCourseID;
                        LMS_SCORM_KNOWLEAGE.LMS_SPECIALTY = CONSTANT.Specialty;
                        LMS_SCORM_KNOWLEAGE.LMS_SPECIALTY_TYPE = CONSTANT.SpecialtyType;
                        LMS_SCORM_KNOWLEAGE.LOCAL_UPLOAD_STATE = 0;
                        LMS_SCORM_KNOWLEAGE.INDEX_URL = Path.GetFileName(targetFilePath);
                        LMS_SCORM_KNOWLEAGE.FILE_SIZE = libBase.GetDirectoryLength(folderPath).ToString();
                        LMS_SCORM_KNOWLEAGE.ITEM_REF = "";
                        LMS_SCORM_KNOWLEAGE.LOCAL_SCO_PATH = folderPath;
                        LMS_SCORM_KNOWLEAGE.LOCAL_THUMB_PICTURE_PATH = "";
                        LMS_SCORM_KNOWLEAGE.FS_THUMB_ID = "";
                        LMS_SCORM_KNOWLEAGE.CREATOR_PLATFORM_SYS_USER_ID = CONSTANT.currentUser.M_ID;
                        LMS_SCORM_KNOWLEAGE.ASSEMBLE_TYPE = 2;
                        LMS_SCORM_KNOWLEAGE.SOURCE_TYPE = 0;
                        LMS_SCORM_KNOWLEAGE.DOWNLOAD_NUMBER = 0;
                        LMS_SCORM_KNOWLEAGE.BROWSE_NUMBER = 0;
                        LMS_SCORM_KNOWLEAGE.CAN_DOWNLOAD = 0;
                        LMS_SCORM_KNOWLEAGE.CAN_VISIT = 0;
                        LMS_SCORM_KNOWLEAGE.IS_ESSENCE = 0;
                        LMS_SCORM_KNOWLEAGE.IS_DEL = 0;
                        LMS_SCORM_KNOWLEAGE.COLLECTION_NUMBER = 0;
                        LMS_SCORM_KNOWLEAGE.TEACHER_CAN_DOWNLOAD = 0;
                        LMS_SCORM_KNOWLEAGE.STU_CAN_DOWNLOAD = 0;
                        //admin类型KNOWLEAGE_TYPE为sco
                        LMS_SCORM_KNOWLEAGE.KNOWLEAGE_TYPE = "sco";
                        // The page title of the entry file is used for TITLE, KEYWORD and
                        // DESCRIPTION.
                        string title = HtmlHelper.GetHtmlFileTitle(targetFilePath);
                        LMS_SCORM_KNOWLEAGE.TITLE = title;
                        LMS_SCORM_KNOWLEAGE.KEYWORD = title;
                        LMS_SCORM_KNOWLEAGE.TYPICAL_LEARNING_TIME = 0;
                        LMS_SCORM_KNOWLEAGE.DURATION_LEARNING_TIME = 0;
                        LMS_SCORM_KNOWLEAGE.CONTRIBUTOR_UNIT = CONSTANT.currentUser.M_Name;
                        LMS_SCORM_KNOWLEAGE.OTHER_REQUIRED = "";
                        LMS_SCORM_KNOWLEAGE.DESCRIPTION = title;
                        LMS_SCORM_KNOWLEAGE.TEACH_REQUIRED = "";
                        // Base-data IDs are looked up by their display names. int.Parse throws if
                        // a lookup returns text that is not an integer, which ends the loop
                        // through the catch. Folders inserted before that stay inserted.
                        string INTERACTIVE_TYPE = dBASE_DATA.InteractivityType_SelectIDByName("主动型");
                        LMS_SCORM_KNOWLEAGE.INTERACTIVE_TYPE = int.Parse(INTERACTIVE_TYPE);
                        string INTERACTIVE_DEGREE = dBASE_DATA.InteractivityLevel_SelectIDByName("中");
                        LMS_SCORM_KNOWLEAGE.INTERACTIVE_DEGREE = int.Parse(INTERACTIVE_DEGREE);
                        //"SYSTEM_RESOURCE_TYPE":"行业标准"
                        string resType = dBASE_DATA.LearningResourceType_SelectIDByName("行业标准");
                        // Unlike the other lookups, the resource type ID is stored as the returned
                        // string, without parsing.
                        LMS_SCORM_KNOWLEAGE.LMS_RESOURCE_TYPE_ID = resType;
                        string CONTEXT = dBASE_DATA.Context_SelectIDByName("中等职业教育");
                        LMS_SCORM_KNOWLEAGE.SUITABLER = int.Parse(CONTEXT);
                        string DIFFICULTY = dBASE_DATA.Difficulty_SelectIDByName("中等");
                        LMS_SCORM_KNOWLEAGE.DIFFICULTY = int.Parse(DIFFICULTY);
                        string USER_TYPE = dBASE_DATA.UserRole_SelectIDByName("学习者");
                        LMS_SCORM_KNOWLEAGE.USER_TYPE = int.Parse(USER_TYPE);
                        string courseName = CONSTANT.currentCourseName;
                        LMS_SCORM_KNOWLEAGE.SUITABLE_COURSE = courseName;
                        LMS_SCORM_KNOWLEAGE.SUITABLE_AREA = "";
                        string SUITABLE_DEGREE = "中职";
                        LMS_SCORM_KNOWLEAGE.SUITABLE_DEGREE = SUITABLE_DEGREE;
                        string SUITABLE_SCHOOL_TYPE = "中职";
                        LMS_SCORM_KNOWLEAGE.SUITABLE_SCHOOL_TYPE = SUITABLE_SCHOOL_TYPE;
                        string LANGUAGE_TYPE = dBASE_DATA.Language_SelectIDByName("中文");
                        LMS_SCORM_KNOWLEAGE.LANGUAGE_TYPE = int.Parse(LANGUAGE_TYPE);
                        LMS_SCORM_KNOWLEAGE.VERSION_LIMIT = "";
                        LMS_SCORM_KNOWLEAGE.CONTRIBUTOR = CONSTANT.currentUser.M_Name;
                        LMS_SCORM_KNOWLEAGE.UPLOAD_TIME = DateTime.Now;
                        LMS_SCORM_KNOWLEAGE.COVERAGE = "";
                        //从系统已登录信息中带入登录用户id
                        LMS_SCORM_KNOWLEAGE.LOCAL_USER_ID = CONSTANT.currentUser.M_ID;
                        //生成新的唯一id
                        LMS_SCORM_KNOWLEAGE.LOCAL_ID = Guid.NewGuid().ToString().ToLower();
                        // Add returns the new row's database ID, which is copied into the record
                        // before the callback so the receiver can refer to the stored row.
                        int id = dLMS_SCORM_KNOWLEAGE.Add(LMS_SCORM_KNOWLEAGE);
                        LMS_SCORM_KNOWLEAGE.ID = id;
                        updateStatus(LMS_SCORM_KNOWLEAGE);
                    }
                }
                catch (Exception ex)
                {
                    errorMsg($"导入时出现错误:{ex.Message}");
                    LogHelper.WriteLog(typeof(UploadServer), ex);
                }
            });
            t1.Start();
        }
        //导入转库中Web资源
        public void importWeb(List<string> webFolderPathList, Action<LMS_RESOURCE_WEBSITE> updateStatus, Action<string> errorMsg) {
            //如果没有需要导入的课件数据直接退出
            if (webFolderPathList.Count <= 0)
            {
                return;
            }
            t1 = new Thread(() =>
            {

                try
                {
                    LibBase libBase = new LibBase();
                    dLMS_RESOURCE_WEBSITE dLMS_RESOURCE_WEBSITE = new dLMS_RESOURCE_WEBSITE();
                    // As in importSco, one instance is reused for every folder, so the callback
                    // always receives the same object.
                    LMS_RESOURCE_WEBSITE LMS_RESOURCE_WEBSITE = new LMS_RESOURCE_WEBSITE();
                    dBASE_DATA dBASE_DATA = new dBASE_DATA();
                    foreach (string folderPath in webFolderPathList)
                    {
                        List<string> htmlFileList = new List<string>();
                        htmlFileList = libBase.GetHtmlFileListFromFolder(folderPath);

                        if (htmlFileList.Count <= 0)
                        {
                            continue;
                        }
                        //如果此文件已经在数据库中存在则跳过
                        if (dLMS_RESOURCE_WEBSITE.SelectByPathAndCourseId(folderPath, CONSTANT.currentSelectCourseID, CONSTANT.currentUser.M_ID).Rows.Count > 0)
                        {
                            continue;
                        }
                        string targetFilePath = getHtmlIndexFile(htmlFileList);

                        LMS_RESOURCE_WEBSITE.LOCAL_ID = "";
                        LMS_RESOURCE_WEBSITE.LMS_ID = "";
                        LMS_RESOURCE_WEBSITE.LMS_SPECIALTY_COURSE_ID = CONSTANT.currentSelectCourseID;
                        LMS_RESOURCE_WEBSITE.LMS_SPECIALTY = CONSTANT.Specialty;
                        LMS_RESOURCE_WEBSITE.LMS_SPECIALTY_TYPE = CONSTANT.SpecialtyType;
                        LMS_RESOURCE_WEBSITE.LOCAL_UPLOAD_STATE = 0;
                        // The entry page is picked by getHtmlIndexFile, and only its file name is
                        // stored; the folder goes into LOCAL_WEBSITE_PATH.
                        LMS_RESOURCE_WEBSITE.ENTRY_PATH = Path.GetFileName(targetFilePath);
                        LMS_RESOURCE_WEBSITE.FILE_SIZE = libBase.GetDirectoryLength(folderPath).ToString();
                        LMS_RESOURCE_WEBSITE.ITEM_REF = "";
                        LMS_RESOURCE_WEBSITE.LOCAL_WEBSITE_PATH = folderPath;
                        LMS_RESOURCE_WEBSITE.LOCAL_THUMB_PICTURE_PATH = "";
                        LMS_RESOURCE_WEBSITE.FS_THUMB_ID = "";
                        LMS_RESOURCE_WEBSITE.PLATFORM_SYS_USER_ID = CONSTANT.currentUser.M_ID;
                        LMS_RESOURCE_WEBSITE.SOURCE_TYPE = 0;
                        LMS_RESOURCE_WEBSITE.DOWNLOAD_NUMBER = 0;
                        LMS_RESOURCE_WEBSITE.VIEW_NUMBER = 0;
                        LMS_RESOURCE_WEBSITE.PERMISSION_STATUS = 1;
                        LMS_RESOURCE_WEBSITE.IS_BOUTIQUE = 0;
                        LMS_RESOURCE_WEBSITE.IS_DEL = 0;
                        LMS_RESOURCE_WEBSITE.COLLECTION_NUMBER = 0;
                        LMS_RESOURCE_WEBSITE.TEACHER_CAN_DOWNLOAD = 0;
                        LMS_RESOURCE_WEBSITE.STU_CAN_DOWNLOAD = 0;
                        string courseName = CONSTANT.currentCourseName;
                        // The title, keyword and description come from the current course name,
                        // not from the page. Every website imported for one course therefore gets
                        // the same title.
                        LMS_RESOURCE_WEBSITE.TITLE = courseName;
                        LMS_RESOURCE_WEBSITE.KEYWORD = courseName;
                        LMS_RESOURCE_WEBSITE.CONTRIBUTOR_UNIT = CONSTANT.currentUser.M_Name;
                        LMS_RESOURCE_WEBSITE.DESCRIPTION = courseName;

                        string SUITABLE_COURSE = CONSTANT.currentCourseName;
                        LMS_RESOURCE_WEBSITE.SUITABLE_COURSE = SUITABLE_COURSE;
                        string SUITABLE_SCHOOL = "中职";
                        LMS_RESOURCE_WEBSITE.SUITABLE_SCHOOL = SUITABLE_SCHOOL;


                        // int.Parse throws if the language lookup returns something that is not an
                        // integer, which stops the loop through the catch.
                        string LANGUAGE_TYPE = dBASE_DATA.Language_SelectIDByName("中文");
                        LMS_RESOURCE_WEBSITE.LANGUAGE_TYPE = int.Parse(LANGUAGE_TYPE);

                        LMS_RESOURCE_WEBSITE.CONTRIBUTOR = CONSTANT.currentUser.M_Name;
                        LMS_RESOURCE_WEBSITE.UPLOAD_TIME = DateTime.Now;
                        //从系统已登录信息中带入登录用户id
                        LMS_RESOURCE_WEBSITE.LOCAL_USER_ID = CONSTANT.currentUser.M_ID;
                        //生成新的唯一id
                        LMS_RESOURCE_WEBSITE.LOCAL_ID = Guid.NewGuid().ToString().ToLower();
                        // The new database ID is copied onto the record before updateStatus
                        // receives it.
                        int id = dLMS_RESOURCE_WEBSITE.Add(LMS_RESOURCE_WEBSITE);
                        LMS_RESOURCE_WEBSITE.ID = id;
                        updateStatus(LMS_RESOURCE_WEBSITE);

                    }
                }
                catch (Exception ex)
                {
                    errorMsg($"导入时出现错误:{ex.Message}");
                    LogHelper.WriteLog(typeof(UploadServer), ex);
                }
            });
            t1.Start();
        }
        //导入转库中DOC资源
        public void importDoc(IEnumerable<string> docFilePathList,Action<LMS_RESOURCE_DOC> updateStatus, Action<string> errorMsg)
        {
            // Any() and the later foreach each enumerate the sequence, so a lazy query passed in
            // runs twice.
            if (docFilePathList == null || !docFilePathList.Any())
            {
                return;
            }

            t1 = new Thread(() =>
            {
                try
                {
                    dLMS_RESOURCE_DOC dLMS_RESOURCE_DOC = new dLMS_RESOURCE_DOC();
                    int resultNum = 0;
                    foreach (string docFilePath in docFilePathList)
                    {
                        // Unlike importSco and importWeb, a new record is created for each file,
                        // so each callback receives a distinct object.
                        LMS_RESOURCE_DOC LMS_RESOURCE_DOC = new LMS_RESOURCE_DOC();
                        // The duplicate check uses only the path and course, not the user. A file
                        // already stored for the course is skipped without a callback.
                        if (dLMS_RESOURCE_DOC.SelectByPathAndCourseId(docFilePath, CONSTANT.currentSelectCourseID).Rows.Count <= 0)
                        {
                            LMS_RESOURCE_DOC.LOCAL_ID = Guid.NewGuid().ToString("D");
                            LMS_RESOURCE_DOC.LMS_ID = "";
                            LMS_RESOURCE_DOC.LMS_RESOURCE_MATERIAL_TYPE_ID = "";
                            LMS_RESOURCE_DOC.LOCAL_SOURCE_TYPE = 0;
                            //转泓所需基本信息
                            LMS_RESOURCE_DOC.LMS_SPECIALTY_COURSE_ID = CONSTANT.currentSelectCourseID;
                            LMS_RESOURCE_DOC.LMS_SPECIALTY = CONSTANT.Specialty;
                            LMS_RESOURCE_DOC.LMS_SPECIALTY_TYPE = CONSTANT.SpecialtyType;
                            LMS_RESOURCE_DOC.LOCAL_UPLOAD_STATE = 0;
                            // FileInfo.Length throws for a missing file, which ends the loop
                            // through the catch. Files added before that remain stored.
                            LMS_RESOURCE_DOC.FILE_SIZE = new FileInfo(docFilePath).Length.ToString();
                            LMS_RESOURCE_DOC.LOCAL_RESOURCE_PATH = docFilePath;
                            LMS_RESOURCE_DOC.LOCAL_THUMB_PICTURE_PATH = "";
                            LMS_RESOURCE_DOC.FS_THUMB_ID = "";
                            LMS_RESOURCE_DOC.PLATFORM_SYS_USER_ID = CONSTANT.currentUser.M_ID;
                            LMS_RESOURCE_DOC.SOURCE_TYPE = 0;
                            LMS_RESOURCE_DOC.DOWNLOAD_NUMBER = 0;
                            LMS_RESOURCE_DOC.VIEW_NUMBER = 0;
                            LMS_RESOURCE_DOC.PERMISSION_STATUS = 2;
                            LMS_RESOURCE_DOC.IS_BOUTIQUE = 0;
                            LMS_RESOURCE_DOC.IS_DEL = 0;
                            LMS_RESOURCE_DOC.COLLECTION_NUMBER = 0;
                            LMS_RESOURCE_DOC.TEACHER_CAN_DOWNLOAD = 0;
                            LMS_RESOURCE_DOC.STU_CAN_DOWNLOAD = 0;
                            // The file name without its extension is used for TITLE, KEYWORD and
                            // DESCRIPTION; for example, "D:\docs\Lesson1.pdf" gives "Lesson1".
                            string title = Path.GetFileNameWithoutExtension(docFilePath);
                            LMS_RESOURCE_DOC.TITLE = title;
                            LMS_RESOURCE_DOC.KEYWORD = title;
                            LMS_RESOURCE_DOC.CONTRIBUTOR_UNIT = CONSTANT.currentUser.M_Name;
                            LMS_RESOURCE_DOC.DESCRIPTION = title;
                            //转泓所需基本信息
                            LMS_RESOURCE_DOC.LMS_RESOURCE_TYPE_ID = "";
                            string courseName = CONSTANT.currentCourseName;
                            LMS_RESOURCE_DOC.SUITABLE_COURSE = courseName;
                            LMS_RESOURCE_DOC.SUITABLE_AREA = "";
                            string SUITABLE_EDUCATION = "中职";
                            LMS_RESOURCE_DOC.SUITABLE_EDUCATION = SUITABLE_EDUCATION;
                            string SUITABLE_SCHOOL = "中职";
                            LMS_RESOURCE_DOC.SUITABLE_SCHOOL = SUITABLE_SCHOOL;
                            LMS_RESOURCE_DOC.CONTRIBUTOR = CONSTANT.currentUser.M_Name;
                            LMS_RESOURCE_DOC.UPLOAD_TIME = DateTime.Now;
                            // The database ID returned by Add is set on the record before it is
                            // passed to updateStatus.
                            int id = dLMS_RESOURCE_DOC.Add(LMS_RESOURCE_DOC);
                            LMS_RESOURCE_DOC.ID = id;
                            updateStatus(LMS_RESOURCE_DOC);
                            resultNum++;
                        }
                    }
                    // After at least one insert, a final updateStatus(null) signals that the batch
                    // is finished, so receivers must accept null. If every file was a duplicate,
                    // this call is not made.
                    if (resultNum > 0) {
                        updateStatus(null);
                    }
                  
                }
                catch (Exception ex)
                {
                    errorMsg($"导入时出现错误:{ex.Message}");
                    LogHelper.WriteLog(typeof(UploadServer), ex);
                }
            });
            t1.Start();
        }
        /// <summary>
        /// 将获得的html文件列表中找到index.html或Default.html
        /// </summary>
        /// <param name="htmlList"></param>
        /// <returns></returns>
        private string getHtmlIndexFile(List<string> htmlList)
        {
            // Defaults to the first file in the list and replaces it with each later file named
            // index or default, compared case-insensitively and ignoring the extension. The last
            // match wins; for example, ["intro.htm", "Index.html", "default.htm"] gives
            // "default.htm". An empty list would throw at htmlList[0], but both callers skip empty
            // lists before calling this.
            string result = "";
            var count = htmlList.Count;
            result = htmlList[0];
            foreach (string html in htmlList)
            {
                string name = Path.GetFileNameWithoutExtension(html).ToLower();
                if (name == "index" || name == "default")
                {
                    result = html;
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a new source and reads its token again, so uploadCT belongs to the new source.
        /// </summary>
        private void ResetCancelllationToken() {
            uploadCTS = new CancellationTokenSource();
            uploadCT = uploadCTS.Token;
        }

        /// <summary>
        /// Returns true only while the last started thread's state is exactly Running. During the
        /// 1.4-second Thread.Sleep in importImsmanifest, the state is WaitSleepJoin, so this
        /// returns false then.
        /// </summary>
        public bool IsThreadRun()
        {
            bool result = false;
            if (t1 != null && t1.ThreadState == ThreadState.Running)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Aborts only the thread most recently stored in t1. Records that were already inserted
        /// before the abort stay in the database.
        /// </summary>
        public void StopThread()
        {
            if (t1 != null)
            {
                t1.Abort();
            }
        }
    }
}
