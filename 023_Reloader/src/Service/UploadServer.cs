/*
 * Builds the JSON payloads sent to the LMS and file server for knowledge points, SCORM courses,
 * websites and documents, and runs the two-step upload of a knowledge point. The rows come from
 * DataRows or DAL tables, and some fields come from the logged-in user in CONSTANT.currentUser.
 * UploadKnowledgeCompleted first sends the GetJsonLoLms metadata through
 * ServiceV8Helper.UploadLoToLms and stores the returned LMS id. It then passes that id to
 * UploadLoToFs, which sends the folder tree built by GetDirObject. The row's status is updated
 * only when the file server replies "0". GetJsonScormLms builds its chapter tree by recursing
 * through GetScormChapter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using System.Threading;
using Reloader.JsonModel;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using CommonLib;


using Reloader.Common;
using Reloader.Model;
using Reloader.DAL;

using System.Windows.Forms;

namespace Reloader.Service
{
    public class UploadServer
    {
        #region 事件
        public Action<int, string, bool> M_Action_Progress;
        #endregion
        #region 线程
        Thread t1;
        #endregion
        #region 属性

        public static string M_GroupName { get; set; }

        #endregion

        #region 变量

        string version;
        int sourceType;
        int sourceId;

        /// <summary>
        /// 所有需要上传的文件的总长度
        /// </summary>
        long currentTotalBytes;
        long iBytes;
        int progress;
        int addProgress;
        string sourceTypeName;
        string sourceName;
        string jsonFilePath;
        Dictionary<string, string> fileCrcList = new Dictionary<string, string>();
        Dictionary<string, string> fileServerIdList = new Dictionary<string, string>();

        #endregion

        #region 静态公有方法
        #region json
        #region 知识点
        /// <summary>
        /// 获取知识点meta的Json数据
        /// </summary>
        public static List<Json_LoLms> GetJsonLoLms(DataRow row, string indexRef)
        {
            // The result is a list with exactly one item, because ServiceV8Helper.UploadLoToLms
            // takes a list. Each byte.Parse and int.Parse below throws FormatException when the
            // column is DBNull or empty, since both become "". The byte fields also throw
            // OverflowException for values outside 0 to 255.
            List<Json_LoLms> jsonStrings = new List<Json_LoLms>();

            Json_LoLms json_lo = new Json_LoLms();
            json_lo.command = "00";
            // The reloaderId is taken from LOCAL_ID, not from the ID column that
            // UploadKnowledgeCompleted uses as the DAL key.
            json_lo.reloaderId = row["LOCAL_ID"].ToString();

            LMS_SCORM_KNOWLEAGE_JSON knowleageVo = new LMS_SCORM_KNOWLEAGE_JSON();

            knowleageVo.title = row["TITLE"].ToString();
            knowleageVo.indexUrl = row["INDEX_URL"].ToString();
            knowleageVo.itemRef = indexRef;
            knowleageVo.lmsSpecialtyCourseId = row["LMS_SPECIALTY_COURSE_ID"].ToString();
            knowleageVo.keyWord = row["KEYWORD"].ToString();
            knowleageVo.description = row["DESCRIPTION"].ToString();
            knowleageVo.languageType = byte.Parse(row["LANGUAGE_TYPE"].ToString());
            // The creator is the current logged-in user, not a column of the row.
            knowleageVo.creatorPlatformSysUserId = Reloader.Model.CONSTANT.currentUser.M_ID;

            // The timestamp is the local clock when the JSON is built, in 24-hour form with
            // seconds.
            knowleageVo.uploadTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // The provider defaults to the current user's name and is replaced only when
            // CONTRIBUTOR is non-empty, so a DBNull column keeps the default.
            knowleageVo.infoProvader = Reloader.Model.CONSTANT.currentUser.M_Name;
            if (row["CONTRIBUTOR"].ToString() != "")
                knowleageVo.infoProvader = row["CONTRIBUTOR"].ToString();

            // The organisation also defaults to the current user's name and is replaced only by a
            // non-empty CONTRIBUTOR_UNIT.
            knowleageVo.infoProvaderOrg = Reloader.Model.CONSTANT.currentUser.M_Name;
            if (row["CONTRIBUTOR_UNIT"].ToString() != "")
                knowleageVo.infoProvaderOrg = row["CONTRIBUTOR_UNIT"].ToString();

            knowleageVo.suitableCourse = row["SUITABLE_COURSE"].ToString();
            knowleageVo.suitabler = int.Parse(row["SUITABLER"].ToString());
            knowleageVo.suitableArea = row["SUITABLE_AREA"].ToString();
            knowleageVo.suitableDegree = row["SUITABLE_DEGREE"].ToString();
            knowleageVo.suitableSchoolType = row["SUITABLE_SCHOOL_TYPE"].ToString();
            knowleageVo.otherRequired = row["OTHER_REQUIRED"].ToString();
            knowleageVo.teachRequired = row["TEACH_REQUIRED"].ToString();
            knowleageVo.versionLimit = row["VERSION_LIMIT"].ToString();
            knowleageVo.userType = byte.Parse(row["USER_TYPE"].ToString());
            knowleageVo.interactiveType = int.Parse(row["INTERACTIVE_TYPE"].ToString());
            knowleageVo.interactiveDegree = int.Parse(row["INTERACTIVE_DEGREE"].ToString());
            knowleageVo.difficulty = int.Parse(row["DIFFICULTY"].ToString());
            knowleageVo.coverage = row["COVERAGE"].ToString();
            knowleageVo.durationLearningTime = int.Parse(row["DURATION_LEARNING_TIME"].ToString());
            knowleageVo.typicalLearningTime = int.Parse(row["TYPICAL_LEARNING_TIME"].ToString());
            knowleageVo.resourceTypeId = row["LMS_RESOURCE_TYPE_ID"].ToString();
            knowleageVo.fileSize = row["FILE_SIZE"].ToString();
            knowleageVo.canVisit = int.Parse(row["CAN_VISIT"].ToString());
            knowleageVo.fsThumbId = row["FS_THUMB_ID"].ToString();

            knowleageVo.knowleageType = row["KNOWLEAGE_TYPE"].ToString();

            json_lo.knowleageVo = knowleageVo;

            jsonStrings.Add(json_lo);

            return jsonStrings;
        }
        #endregion

        #region Scorm课程
        /// <summary>
        /// 获取课程meta的Josn数据
        /// </summary>
        public static Json_ScormCourse GetJsonScormLms(DataRow dtScormRow)
        {

            // The ID column serves both as the key for loading this course's chapter rows and as
            // the parent id of the top-level chapters in the filter below.
            int scormId = int.Parse(dtScormRow["ID"].ToString());
            dLMS_SCORM_CHAPTER dbCourseChapter = new dLMS_SCORM_CHAPTER();

            DataTable dtCourseChapter = dbCourseChapter.CourseOrgnize_SelectByCourseID(scormId);

            Json_ScormCourse json_scorm = new Json_ScormCourse();
            json_scorm.command = "00";
            json_scorm.scormCourseID = dtScormRow["LOCAL_ID"].ToString();

            LMS_SCORM_COURSE_JSON course = new LMS_SCORM_COURSE_JSON();

            course.title = dtScormRow["TITLE"].ToString();
            course.lmsSpecialtyCourseId = dtScormRow["LMS_SPECIALTY_COURSE_ID"].ToString();
            course.languageType = byte.Parse(dtScormRow["LANGUAGE_TYPE"].ToString());
            // Unlike GetJsonLoLms, the creator here comes from the row and not from the current
            // user.
            course.creatorPlatformSysUserId = dtScormRow["CREATOR_PLATFORM_SYS_USER_ID"].ToString();

            course.uploadTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            course.keyWord = dtScormRow["KEYWORD"].ToString();
            course.description = dtScormRow["DESCRIPTION"].ToString();
            course.contributor = dtScormRow["CONTRIBUTOR"].ToString();
            course.contributorUnit = dtScormRow["CONTRIBUTOR_UNIT"].ToString();
            // SUITABLER is parsed as a byte here, while GetJsonLoLms parses it as an int, so a
            // value above 255 throws OverflowException only on this path.
            course.suitabler = byte.Parse(dtScormRow["SUITABLER"].ToString());
            course.suitableArea = dtScormRow["SUITABLE_AREA"].ToString();
            course.teachRequired = dtScormRow["TEACH_REQUIRED"].ToString();
            course.otherRequired = dtScormRow["OTHER_REQUIRED"].ToString();
            course.suitableSchoolType = dtScormRow["SUITABLE_SCHOOL_TYPE"].ToString();
            course.suitableDegree = dtScormRow["SUITABLE_DEGREE"].ToString();
            course.fileSize = dtScormRow["FILE_SIZE"].ToString();
            course.versionLimit = dtScormRow["VERSION_LIMIT"].ToString();
            course.userType = byte.Parse(dtScormRow["USER_TYPE"].ToString());
            course.suitableCourse = dtScormRow["SUITABLE_COURSE"].ToString();

            json_scorm.scormVo = course;

            // The root chapter is a generated node named after the course title, with an empty
            // knowleageId and sequence 0; the real chapters become its childs.
            LMS_SCORM_CHAPTER_JSON json_chapter = new LMS_SCORM_CHAPTER_JSON();
            json_chapter.name = course.title;
            json_chapter.knowleageId = "";
            json_chapter.sequence = 0;

            // The parent id is compared as a quoted string literal; for example, scormId 7 gives
            // "CHAPTER_PAREN_ID = '7'". Siblings are sorted by SEQUENCE ascending. When there are
            // no matches, childs stays null rather than becoming an empty list.
            DataRow[] drs = dtCourseChapter.Select(string.Format("CHAPTER_PAREN_ID = '{0}'",
                scormId.ToString()), "SEQUENCE ASC");
            if (drs.Length > 0)
            {
                json_chapter.childs = new List<LMS_SCORM_CHAPTER_JSON>();
                GetScormChapter(dtCourseChapter, drs, json_chapter.childs);
            }

            json_scorm.chapterVo = json_chapter;

            return json_scorm;
        }

        /// <summary>
        /// 获取课程章Josn对象
        /// </summary>
        private static void GetScormChapter(DataTable courseChapterTable, DataRow[] drs, List<LMS_SCORM_CHAPTER_JSON> childs)
        {
            // Fills childs depth-first, one entry per row in drs, in the order given. The chapter
            // rows must form a tree, because each level recurses on the children of the current
            // CHAPTER_ID.
            dLMS_SCORM_KNOWLEAGE dbScormKnowleage = new dLMS_SCORM_KNOWLEAGE();

            for (int i = 0; i < drs.Length; i++)
            {
                LMS_SCORM_CHAPTER_JSON json_chapter = new LMS_SCORM_CHAPTER_JSON();
                DataRow dr = drs[i];

                json_chapter.name = dr["CHAPTER_NAME"].ToString();

                // Finds the already uploaded knowledge point for this chapter by its local SCO id
                // and SCORM id. If no row matches, knowleageId is left unset.
                DataTable dtScormKnowleages = dbScormKnowleage.SelectByLocalIdAndScormId(dr["LOCAL_SCO_ID"].ToString(),
                    int.Parse(dr["LOCAL_SCORM_ID"].ToString()));
                if (dtScormKnowleages.Rows.Count > 0)
                {
                    json_chapter.knowleageId = dtScormKnowleages.Rows[0]["LMS_ID"].ToString();
                }

                // The sequence is the position in the sorted sibling array, not the SEQUENCE
                // value. For example, siblings with SEQUENCE 3, 8 and 20 are sent as 0, 1 and 2.
                json_chapter.sequence = Convert.ToDouble(i);

                string id = dr["CHAPTER_ID"].ToString();
                // This row's CHAPTER_ID is the parent key of its children, which are searched in
                // the whole course table.
                DataRow[] childRows = courseChapterTable.Select(string.Format("CHAPTER_PAREN_ID = '{0}'", id),
                    "SEQUENCE ASC");
                if (childRows.Length > 0)
                {
                    json_chapter.childs = new List<LMS_SCORM_CHAPTER_JSON>();
                    GetScormChapter(courseChapterTable, childRows, json_chapter.childs);
                }

                // The node is added after its subtree is complete, so the list keeps the sorted
                // order.
                childs.Add(json_chapter);
            }
        }
        #endregion
        #endregion
        #region FolderPath

        /// <summary>
        /// 获取目录结构的Json对象
        /// </summary>
        public static FILE_DIR_JSON GetDirObject(string folderPath, Dictionary<string, string> dictionary,
            int sourceId)
        {
            // Passes a new empty basePathDic, so callers need only the path-to-id dictionary.
            return GetDirObject(folderPath, dictionary, new Dictionary<string, string>(), sourceId);
        }

        /// <param name="dictionary">文件路径 - FSUrlMappingId字典</param>
        public static FILE_DIR_JSON GetDirObject(string folderPath, Dictionary<string, string> dictionary,
            Dictionary<string, string> basePathDic, int sourceId)
        {
            // Builds one node per directory: its files first, then one child node per subdirectory
            // via recursion. The dictionary must map every listed file's full path to its file id.
            LibBase lib = new LibBase();

            FILE_DIR_JSON json_dir = new FILE_DIR_JSON();

            Reloader.DAL.dSourceFile dbSourceFile = new Reloader.DAL.dSourceFile();
            SourceFile sourceFile = new SourceFile();
            sourceFile.SourceId = sourceId;

            // The node name is the last path segment; a folderPath that ends with a separator
            // yields "".
            json_dir.dirName = Path.GetFileName(folderPath);

            List<FILE_DATA_META_SOURCE_JSON> dataObjList = new List<FILE_DATA_META_SOURCE_JSON>();

            // Directory.GetFiles lists only this directory's top level; deeper files are reached
            // through the recursion below. The list is then passed through lib.ClearZeroLengFile
            // before use.
            List<string> files = Directory.GetFiles(folderPath).ToList();
            files = lib.ClearZeroLengFile(files);

            foreach (string filePath in files)
            {
                FILE_DATA_META_SOURCE_JSON json_file = new FILE_DATA_META_SOURCE_JSON();

                json_file.fileName = Path.GetFileName(filePath);

                //库里的FILE_KEY_IN_DFS就是FileUrlMappingId
                dictionary.ContainsKey(filePath);
                // The indexer throws KeyNotFoundException for a missing path. The keys must equal
                // folderPath joined with the file name, exactly as Directory.GetFiles returns it,
                // so they must be built from the same root string.
                json_file.fileUrlMappingId = dictionary[filePath];

                sourceFile.FileKeyInDFS = json_file.fileUrlMappingId;

                // Every file is sent with the same fixed server group name.
                json_file.serverGroupName = "group1";

                // The size is read from disk in bytes when the tree is built, so files changed
                // after the upload are not reflected.
                json_file.size = new FileInfo(filePath).Length;

                json_file.basePath = "";
                dataObjList.Add(json_file);
            }

            json_dir.sourceVOList = dataObjList;

            List<FILE_DIR_JSON> dirObjList = new List<FILE_DIR_JSON>();

            // Leaf directories get an empty dirVOList, not null, unlike chapter childs.
            var dirs = Directory.GetDirectories(folderPath);
            foreach (var item in dirs)
            {
                var jsonDirObj = GetDirObject(item, dictionary, basePathDic, sourceId);
                dirObjList.Add(jsonDirObj);
            }

            json_dir.dirVOList = dirObjList;

            return json_dir;
        }
        #endregion

        /// <summary>
        /// 获取网站Lms的Json数据
        /// </summary>
        public static Json_WebSite GetJsonWebSiteLms(DataRow dtWebSiteRow, string indexRef)
        {

            // The id is sent empty, and itemRef is whatever the caller resolved for the entry
            // page.
            return new Json_WebSite()
            {
                command = "00",
                id = "",
                title = dtWebSiteRow["TITLE"].ToString(),
                keyword = dtWebSiteRow["KEYWORD"].ToString(),
                description = dtWebSiteRow["DESCRIPTION"].ToString(),
                contributory = dtWebSiteRow["CONTRIBUTOR"].ToString(),
                applyCourse = dtWebSiteRow["SUITABLE_COURSE"].ToString(),
                contributoryUnit = dtWebSiteRow["CONTRIBUTOR_UNIT"].ToString(),
                indexPath = dtWebSiteRow["ENTRY_PATH"].ToString(),
                itemRef = indexRef,
                userId = dtWebSiteRow["PLATFORM_SYS_USER_ID"].ToString(),
                specialtyCourseId = dtWebSiteRow["LMS_SPECIALTY_COURSE_ID"].ToString(),
                fileSize = dtWebSiteRow["FILE_SIZE"].ToString()
            };
        }

        /// <summary>
        /// 获取视频json数据
        /// </summary>
        /// <param name="fastdfsId">fastdfs的ID</param>
        /// <param name="doc">视频数据</param>
        /// <returns>json数据</returns>
        public static Json_DocumentLms GetJsonDocumentLms(string fastdfsId, LMS_RESOURCE_DOC doc)
        {
            // new FileInfo does not touch the disk, but reading Length below throws
            // FileNotFoundException when LOCAL_RESOURCE_PATH does not exist.
            Json_DocumentLms json_doc = new Json_DocumentLms();
            json_doc.Id = string.Empty;//元数据ID为空时表示新添加元数据
            json_doc.VisitorsPerm = 0;
            json_doc.ApplySchool = doc.SUITABLE_SCHOOL;
            json_doc.ApplyEducation = doc.SUITABLE_EDUCATION;
            json_doc.AttachmentList = new List<AttachInfo>();
            FileInfo fi = new FileInfo(doc.LOCAL_RESOURCE_PATH);
            AttachInfo att = new AttachInfo();
            att.FsAttachId = fastdfsId;
            att.Name = fi.Name;
            att.Size = fi.Length;
            // For example, "report.pdf" gives "pdf", and a file with no extension gives "".
            att.SuffixName = fi.Extension.TrimStart('.');//去掉文件扩展名开头的"."
            json_doc.AttachmentList.Add(att);
            json_doc.SpecialtyCourseId = doc.LMS_SPECIALTY_COURSE_ID;
            json_doc.Contributory = doc.CONTRIBUTOR;
            json_doc.ContributoryUnit = doc.CONTRIBUTOR_UNIT;
            json_doc.ApplyCourse = doc.SUITABLE_COURSE;
            json_doc.Title = doc.TITLE;
            json_doc.Keyword = doc.KEYWORD;
            json_doc.ResourceTypeId = doc.LMS_RESOURCE_TYPE_ID;
            json_doc.MateriaTypeId = doc.LMS_RESOURCE_MATERIAL_TYPE_ID;
            json_doc.ContentDesc = doc.DESCRIPTION;
            json_doc.ApplyArea = doc.SUITABLE_AREA;
            // The owner is the current logged-in user, not a field of doc.
            json_doc.UserId = Model.CONSTANT.currentUser.M_ID;
            return json_doc;
        }
        #region 知识点
        /// <summary>
        /// 上传知识点到LMS和FS
        /// </summary>
        public static void UploadKnowledgeCompleted(DataRow _rowKnowledge, Dictionary<string, string> dictFiles, Action<string, int> processAction)
        {
            // A missing folder ends the method silently, with no progress callback, no upload and
            // no status change.
            string loFolderPath = _rowKnowledge["LOCAL_SCO_PATH"].ToString();
            if (!Directory.Exists(loFolderPath))
            {
                return;
            }
            ServiceV8Helper serHelper = new ServiceV8Helper();
            dLMS_SCORM_KNOWLEAGE dbScormKnowleage = new dLMS_SCORM_KNOWLEAGE();

            int uploadId = int.Parse(_rowKnowledge["ID"].ToString());
            string knowName = _rowKnowledge["TITLE"].ToString();

            //lms需要给的IndexRef
            string indexUrl = Path.Combine(loFolderPath, _rowKnowledge["INDEX_URL"].ToString());
            string indexRef = string.Empty;
            if (File.Exists(indexUrl))
            {
                if (dictFiles.ContainsKey(indexUrl))
                {
                    indexRef = dictFiles[indexUrl];
                }
            }

            // processAction is called with step 1 once before the LMS call and once after the LMS
            // call succeeds.
            processAction.Invoke(knowName, 1);
            Json_LoUploadResult loUploadResult = ServiceV8Helper.UploadLoToLms(GetJsonLoLms(_rowKnowledge, indexRef));
            string lmsKnowId = string.Empty;
            // A null result is treated as failure and raises an exception with the server's
            // message. For each returned item, its id is written against uploadId, and lmsKnowId
            // keeps the last one.
            if (loUploadResult.result != null)
            {
                foreach (LoUploadResult item in loUploadResult.result)
                {
                    lmsKnowId = item.id;
                    dbScormKnowleage.UpdateLmsReturnId(item.id, uploadId);
                }
            }
            else
            {
                throw new Exception(string.Format("上传知识点“{0}”元数据到LMS失败,原因：{1}", knowName, loUploadResult.message));
            }

            processAction.Invoke(knowName, 1);

            // The file-server step needs lmsKnowId, so it must run after the LMS step. Only the
            // reply "0" marks the row as done; any other reply throws, after the LMS id has
            // already been stored.
            string fsUploadResult = UploadLoToFs(loFolderPath, dictFiles, uploadId, lmsKnowId);
            if (fsUploadResult == "0")
            {
                dbScormKnowleage.UpdateStatusById(uploadId);
            }
            else
            {
                throw new Exception(string.Format("上传知识点“{0}”文件目录结构数据到FS失败", knowName));
            }
        }

        public static string UploadLoToFs(string loFolderPath, Dictionary<string, string> dictFiles, int uploadId, string lmsId)
        {
            // Wraps a single Json_LoFs in a list for ServiceV8Helper.UploadLoToFs and returns its
            // reply string unchanged.
            List<Json_LoFs> list = new List<Json_LoFs>();

            Json_LoFs jsonLoFs = new Json_LoFs();
            jsonLoFs.command = "00";
            jsonLoFs.id = lmsId;

            // The user name comes from the current logged-in user.
            jsonLoFs.userName = Reloader.Model.CONSTANT.currentUser.M_Name;

            // uploadId, the local row ID, is passed as the sourceId argument of GetDirObject.
            jsonLoFs.knowleageDir = GetDirObject(loFolderPath, dictFiles, uploadId);

            list.Add(jsonLoFs);

            return ServiceV8Helper.UploadLoToFs(list);
        }
            #endregion

        #endregion
    }
}
