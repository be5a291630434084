/*
 * Loads resource lists, category trees and resource counts on background threads and hands the
 * results to caller-supplied callbacks, which run on the worker thread and not on the caller's
 * thread. Each public loader replaces the shared field t1 with a new thread, starts it, and
 * returns at once. Inside, a tab code from "0" to "3" selects the data-access object to query, and
 * the rows become either LISTVIEW_ITEM values or AdvTree Node objects. Tree labels carry counts in
 * the form "Name[n]": GetCount turns query results into an id-to-count dictionary, and setNodeName
 * and getNodeLinkSourceCount add leaf counts up through nested nodes. Any exception inside a
 * worker is turned into a message for the errorMsg callback, and IsThreadRun and StopThread act
 * only on the most recently started thread.
 */
using System;
using System.Security.Authentication;
using System.Threading;
using CommonLib;
using DevComponents.AdvTree;
using System.IO;
using System.Data;
using Reloader.DAL;
using Reloader.Model;
using Newtonsoft.Json;
using Reloader.JsonModel;
using System.Collections.Generic;
using System.Linq;
namespace Reloader.Service
{
    /// <summary>
    /// 绑定资源数据
    /// </summary>
    public class BindSourceServer
    {
        public Action<bool> M_Action_Progress;
        /// <summary>
        /// Holds only the most recently started worker. Every public loader overwrites it, so
        /// IsThreadRun and StopThread see that latest thread and nothing started before it.
        /// </summary>
        private Thread t1;
        /// <summary>
        /// 异步加载listview列表
        /// </summary>
        /// <param name="lmsId"></param>
        /// <param name="lmsIdType"></param>
        /// <param name="currentTab"></param>
        public void listViewBind(string lmsId, string lmsIdType, string currentTab, bool isShowUn, Action<LISTVIEW_ITEM> updateStatus, Action<string> errorMsg)
        {
            // The worker picks one query by currentTab and streams each row to updateStatus, then
            // sends null as an end marker. A tab code outside "0" to "3" matches no case, so
            // neither callback is ever called.
            t1 = new Thread(() =>
            {
                try
                {
                    #region view
                    LibBase lib = new LibBase();
                    // A single item instance is filled again for every row and passed to
                    // updateStatus each time. The receiver must read or copy its fields before
                    // returning, because the next row overwrites them.
                    LISTVIEW_ITEM m_item = new LISTVIEW_ITEM();
                    dLMS_SCORM_COURSE SC_dal = new dLMS_SCORM_COURSE();
                    dLMS_SCORM_KNOWLEAGE SK_dal = new dLMS_SCORM_KNOWLEAGE();
                    dLMS_RESOURCE_WEBSITE RW_dal = new dLMS_RESOURCE_WEBSITE();
                    dLMS_RESOURCE_DOC RD_dal = new dLMS_RESOURCE_DOC();
                    DataTable dt = null;
                    switch (currentTab)
                    {
                        case "0"://课程
                            // The course query gets the tree node id, its id type, the isShowUn
                            // flag and the current user's id. All four are passed straight through
                            // from the caller.
                            dt = SC_dal.CourseInfo_SelectByLmsCourseID(lmsId, lmsIdType, isShowUn, CONSTANT.currentUser.M_ID);
                            if (dt.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    // Int32.Parse throws on a non-numeric ID. The catch then
                                    // reports the error, rows already sent stay delivered, and the
                                    // null end marker is not sent.
                                    m_item.id = Int32.Parse(dr["ID"].ToString());
                                    // The plain icon is the default, and only the exact text "1"
                                    // in LOCAL_UPLOAD_STATE switches to the uploaded icon. Any
                                    // other value keeps the default, including a database null,
                                    // which becomes "".
                                    m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\scorm.jpg";
                                    if (dr["LOCAL_UPLOAD_STATE"].ToString() == "1")
                                    {
                                        m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\scorm_hasup.jpg";
                                    }
                                    m_item.sourcefilesize = string.Empty;
                                    // A database null in FILE_SIZE becomes "", so the size text
                                    // stays empty. Otherwise the value is parsed as a long and
                                    // formatted by CountSize, and non-numeric text throws into the
                                    // catch.
                                    if (dr["FILE_SIZE"].ToString() != "")
                                    {
                                        m_item.sourcefilesize = lib.CountSize(Convert.ToInt64(dr["FILE_SIZE"].ToString()));
                                    }
                                    m_item.sourcepath = dr["LOCAL_SCORM_PATH"].ToString();
                                    // Course titles are wrapped in 《》, while the other three tabs
                                    // wrap titles in “”.
                                    m_item.text = "《" + dr["TITLE"].ToString() + "》";
                                    m_item.keyword = dr["KEYWORD"].ToString();
                                    m_item.contributor = dr["CONTRIBUTOR"].ToString();
                                    // Courses have no entry page here, so indexurl stays empty;
                                    // only the knowledge-point and website tabs build one.
                                    m_item.indexurl = "";
                                    m_item.sourcetype = "0";
                                    updateStatus(m_item);
                                }
                            }
                            // The end marker is sent even when the query returned no rows, so the
                            // receiver can always tell that loading finished.
                            updateStatus(null);

                            break;

                        case "1"://知识点
                            // The knowledge-point query takes the same four arguments as the
                            // course query.
                            dt = SK_dal.SelectByCourseId(lmsId, lmsIdType, isShowUn, CONSTANT.currentUser.M_ID);
                            if (dt.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    m_item.id = Int32.Parse(dr["ID"].ToString());
                                    m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\sco.jpg";
                                    if (dr["LOCAL_UPLOAD_STATE"].ToString() == "1")
                                    {
                                        m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\sco_hasup.jpg";
                                    }
                                    m_item.sourcefilesize = string.Empty;
                                    if (dr["FILE_SIZE"].ToString() != "")
                                    {
                                        m_item.sourcefilesize = lib.CountSize(Convert.ToInt64(dr["FILE_SIZE"].ToString()));
                                    }
                                    m_item.sourcepath = dr["LOCAL_SCO_PATH"].ToString();
                                    m_item.text = "“" + dr["TITLE"].ToString() + "”";
                                    m_item.keyword = dr["KEYWORD"].ToString();
                                    m_item.contributor = dr["CONTRIBUTOR"].ToString();
                                    // The entry path joins the last segment of the local folder
                                    // path with the row's INDEX_URL. For example, sourcepath
                                    // "D:\res\sco12" with INDEX_URL "index.html" gives
                                    // "sco12\index.html". If the path ends in a backslash,
                                    // GetFileName returns "" and the result starts with "\".
                                    m_item.indexurl = Path.GetFileName(m_item.sourcepath) + "\\" + dr["INDEX_URL"].ToString();
                                    m_item.sourcetype = "1";
                                    updateStatus(m_item);
                                }
                            }
                            updateStatus(null);

                            break;

                        case "2"://专题网站
                            // The website query takes the same four arguments as the course query.
                            dt = RW_dal.SelectByCourseId(lmsId, lmsIdType, isShowUn, CONSTANT.currentUser.M_ID);
                            
                            if (dt.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    m_item.id = Int32.Parse(dr["ID"].ToString());
                                    m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\website.jpg";
                                    if (dr["LOCAL_UPLOAD_STATE"].ToString() == "1")
                                    {
                                        m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\web_hasup.jpg";
                                    }
                                    m_item.sourcefilesize = string.Empty;
                                    if (dr["FILE_SIZE"].ToString() != "")
                                    {
                                        m_item.sourcefilesize = lib.CountSize(Convert.ToInt64(dr["FILE_SIZE"].ToString()));
                                    }
                                    m_item.sourcepath = dr["LOCAL_WEBSITE_PATH"].ToString();
                                    m_item.text = "“" + dr["TITLE"].ToString() + "”";
                                    m_item.keyword = dr["KEYWORD"].ToString();
                                    m_item.contributor = dr["CONTRIBUTOR"].ToString();
                                    // Built the same way as the knowledge-point entry, but from
                                    // the ENTRY_PATH column. For example, "D:\web\site3" with
                                    // "home.htm" gives "site3\home.htm".
                                    m_item.indexurl = Path.GetFileName(m_item.sourcepath) + "\\" + dr["ENTRY_PATH"].ToString();
                                    m_item.sourcetype = "2";
                                    updateStatus(m_item);
                                }
                            }
                            updateStatus(null);

                            break;

                        case "3"://专题文档
                            // The document query takes no user id, unlike the other three tabs.
                            dt = RD_dal.SelectByCourseId(lmsId, lmsIdType, isShowUn);
                            if (dt.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    m_item.id = Int32.Parse(dr["ID"].ToString());

                                    // Both extension lists are rebuilt for every row, and the file
                                    // extension is lower-cased before the lookup, so ".JPG" and
                                    // ".jpg" both match.
                                    List<string> jpgstrlist = new List<string>() { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".psd" };
                                    List<string> vidostrlist = new List<string>();
                                    vidostrlist.Add(".mp4");
                                    vidostrlist.Add(".flv");
                                    vidostrlist.Add(".f4v");
                                    vidostrlist.Add(".wmv");
                                    vidostrlist.Add(".avi");
                                    vidostrlist.Add(".webm");
                                    vidostrlist.Add(".mpg");
                                    vidostrlist.Add(".rmvb");
                                    m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\doc.jpg";
                                    // An image file serves as its own thumbnail, a video file gets
                                    // the media icon, and anything else keeps doc.jpg. For
                                    // example, "a.PNG" yields ".png", so imgPath becomes the file
                                    // path itself. The two lists share no entry, so at most one
                                    // override applies.
                                    if (jpgstrlist.Contains(Path.GetExtension(dr["LOCAL_RESOURCE_PATH"].ToString()).ToLower()))
                                    {
                                        m_item.imgPath = dr["LOCAL_RESOURCE_PATH"].ToString();
                                    }
                                    if (vidostrlist.Contains(Path.GetExtension(dr["LOCAL_RESOURCE_PATH"].ToString()).ToLower()))
                                    {
                                        m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\docmedia.jpg";
                                    }
                                    
                                    m_item.sourcefilesize = string.Empty;
                                    if (dr["FILE_SIZE"].ToString() != "")
                                    {
                                        m_item.sourcefilesize = lib.CountSize(Convert.ToInt64(dr["FILE_SIZE"].ToString()));
                                    }
                                    m_item.sourcepath = dr["LOCAL_RESOURCE_PATH"].ToString();
                                    m_item.text = "“" + dr["TITLE"].ToString() + "”";
                                    m_item.keyword = dr["KEYWORD"].ToString();
                                    m_item.contributor = dr["CONTRIBUTOR"].ToString();
                                    m_item.indexurl = "";
                                    m_item.sourcetype = "3";
                                    updateStatus(m_item);
                                }
                            }
                            updateStatus(null);

                            break;
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    // Only the exception message is passed on, prefixed with a fixed text, and
                    // this call runs on the worker thread.
                    errorMsg("资源列表加载时出现错误:" + ex.Message);
                }
            });
            t1.Start();
        }

        public void listViewBind_sourceShare(List<string> lmsIds, string currentTab,bool isShowUn, Action<LISTVIEW_ITEM> updateStatus, Action<string> errorMsg)
        {
            // Same row-to-item mapping as listViewBind, but it runs one query per id in lmsIds and
            // always passes "1" as the id type. Rows from all ids stream out in list order,
            // followed by a single null end marker after the last id. An empty list sends only the
            // null.
            t1 = new Thread(() =>
            {
                try
                {
                    #region view
                    LibBase lib = new LibBase();
                    // As in listViewBind, one item instance is reused for every row across all
                    // ids, so receivers must copy it before returning.
                    LISTVIEW_ITEM m_item = new LISTVIEW_ITEM();
                    dLMS_SCORM_COURSE SC_dal = new dLMS_SCORM_COURSE();
                    dLMS_SCORM_KNOWLEAGE SK_dal = new dLMS_SCORM_KNOWLEAGE();
                    dLMS_RESOURCE_WEBSITE RW_dal = new dLMS_RESOURCE_WEBSITE();
                    dLMS_RESOURCE_DOC RD_dal = new dLMS_RESOURCE_DOC();
                    DataTable dt = null;
                    switch (currentTab)
                    {
                        case "0"://课程
                            foreach (var lmsId in lmsIds)
                            {
                                // dt is replaced on every id, so rows are never gathered into one
                                // table; each table is streamed before the next query runs.
                                dt = SC_dal.CourseInfo_SelectByLmsCourseID(lmsId, "1", isShowUn, CONSTANT.currentUser.M_ID);
                                if (dt.Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        m_item.id = Int32.Parse(dr["ID"].ToString());
                                        m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\scorm.jpg";
                                        if (dr["LOCAL_UPLOAD_STATE"].ToString() == "1")
                                        {
                                            m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\scorm_hasup.jpg";
                                        }
                                        m_item.sourcefilesize = string.Empty;
                                        if (dr["FILE_SIZE"].ToString() != "")
                                        {
                                            m_item.sourcefilesize = lib.CountSize(Convert.ToInt64(dr["FILE_SIZE"].ToString()));
                                        }
                                        m_item.sourcepath = dr["LOCAL_SCORM_PATH"].ToString();
                                        m_item.text = "《" + dr["TITLE"].ToString() + "》";
                                        m_item.keyword = dr["KEYWORD"].ToString();
                                        m_item.contributor = dr["CONTRIBUTOR"].ToString();
                                        m_item.indexurl = "";
                                        m_item.sourcetype = "0";
                                        updateStatus(m_item);
                                    }
                                }
                            }
                            updateStatus(null);

                            break;

                        case "1"://知识点
                            foreach (var lmsId in lmsIds)
                            {
                                // The knowledge-point query repeats per id with the id type fixed
                                // to "1".
                                dt = SK_dal.SelectByCourseId(lmsId, "1", isShowUn, CONSTANT.currentUser.M_ID);
                                if (dt.Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        m_item.id = Int32.Parse(dr["ID"].ToString());
                                        m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\sco.jpg";
                                        if (dr["LOCAL_UPLOAD_STATE"].ToString() == "1")
                                        {
                                            m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\sco_hasup.jpg";
                                        }
                                        m_item.sourcefilesize = string.Empty;
                                        if (dr["FILE_SIZE"].ToString() != "")
                                        {
                                            m_item.sourcefilesize = lib.CountSize(Convert.ToInt64(dr["FILE_SIZE"].ToString()));
                                        }
                                        m_item.sourcepath = dr["LOCAL_SCO_PATH"].ToString();
                                        m_item.text = "“" + dr["TITLE"].ToString() + "”";
                                        m_item.keyword = dr["KEYWORD"].ToString();
                                        m_item.contributor = dr["CONTRIBUTOR"].ToString();
                                        m_item.indexurl = Path.GetFileName(m_item.sourcepath) + "\\" + dr["INDEX_URL"].ToString();
                                        m_item.sourcetype = "1";
                                        updateStatus(m_item);
                                    }
                                }
                            }
                            // A single end marker is sent after all ids, not one per id.
                            updateStatus(null);

                            break;

                        case "2"://专题网站
                            foreach (var lmsId in lmsIds)
                            {
                                // The website query repeats per id with the id type fixed to "1".
                                dt = RW_dal.SelectByCourseId(lmsId, "1", isShowUn, CONSTANT.currentUser.M_ID);
                                if (dt.Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        m_item.id = Int32.Parse(dr["ID"].ToString());
                                        m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\website.jpg";
                                        if (dr["LOCAL_UPLOAD_STATE"].ToString() == "1")
                                        {
                                            m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\web_hasup.jpg";
                                        }
                                        m_item.sourcefilesize = string.Empty;
                                        if (dr["FILE_SIZE"].ToString() != "")
                                        {
                                            m_item.sourcefilesize = lib.CountSize(Convert.ToInt64(dr["FILE_SIZE"].ToString()));
                                        }
                                        m_item.sourcepath = dr["LOCAL_WEBSITE_PATH"].ToString();
                                        m_item.text = "“" + dr["TITLE"].ToString() + "”";
                                        m_item.keyword = dr["KEYWORD"].ToString();
                                        m_item.contributor = dr["CONTRIBUTOR"].ToString();
                                        m_item.indexurl = Path.GetFileName(m_item.sourcepath) + "\\" + dr["ENTRY_PATH"].ToString();
                                        m_item.sourcetype = "2";
                                        updateStatus(m_item);
                                    }
                                }
                            }
                            updateStatus(null);
                            break;

                        case "3"://专题文档
                            foreach (var lmsId in lmsIds)
                            {
                                // The document query repeats per id with the id type fixed to "1"
                                // and, as in listViewBind, takes no user id.
                                dt = RD_dal.SelectByCourseId(lmsId, "1", isShowUn);
                                if (dt.Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        m_item.id = Int32.Parse(dr["ID"].ToString());

                                        // The same extension rules as in listViewBind decide
                                        // whether the icon is the file itself, the media icon or
                                        // the default document icon.
                                        List<string> jpgstrlist = new List<string>() { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".psd" };
                                        List<string> vidostrlist = new List<string>();
                                        vidostrlist.Add(".mp4");
                                        vidostrlist.Add(".flv");
                                        vidostrlist.Add(".f4v");
                                        vidostrlist.Add(".wmv");
                                        vidostrlist.Add(".avi");
                                        vidostrlist.Add(".webm");
                                        vidostrlist.Add(".mpg");
                                        vidostrlist.Add(".rmvb");
                                        m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\doc.jpg";
                                        if (jpgstrlist.Contains(Path.GetExtension(dr["LOCAL_RESOURCE_PATH"].ToString()).ToLower()))
                                        {
                                            m_item.imgPath = dr["LOCAL_RESOURCE_PATH"].ToString();
                                        }
                                        if (vidostrlist.Contains(Path.GetExtension(dr["LOCAL_RESOURCE_PATH"].ToString()).ToLower()))
                                        {
                                            m_item.imgPath = CONSTANT.userAppDirectory + "\\image\\docmedia.jpg";
                                        }

                                        m_item.sourcefilesize = string.Empty;
                                        if (dr["FILE_SIZE"].ToString() != "")
                                        {
                                            m_item.sourcefilesize = lib.CountSize(Convert.ToInt64(dr["FILE_SIZE"].ToString()));
                                        }
                                        m_item.sourcepath = dr["LOCAL_RESOURCE_PATH"].ToString();
                                        m_item.text = "“" + dr["TITLE"].ToString() + "”";
                                        m_item.keyword = dr["KEYWORD"].ToString();
                                        m_item.contributor = dr["CONTRIBUTOR"].ToString();
                                        m_item.indexurl = "";
                                        m_item.sourcetype = "3";
                                        updateStatus(m_item);
                                    }
                                }
                            }
                            // Rows from all ids have already been sent by this point, so null here
                            // marks the end of the whole combined list.
                            updateStatus(null);

                            break;
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    errorMsg("资源列表加载时出现错误:" + ex.Message);
                }
            });
            t1.Start();
        }
        /// <summary>
        /// 异步加载目录树
        /// </summary>
        public void advTreeBind(string currentTab, Action<List<Node>> updateStatus, Action<string> errorMsg)
        {
            // Builds the course tree and sends it in one updateStatus call after every node
            // exists. When CONSTANT.isDrareren is set, the tree has specialty nodes (DataKey "0")
            // holding course nodes (DataKey "1"); otherwise it is a flat list of course nodes.
            // updateAdvTreeNodeText reads these DataKey strings to choose its query.
            t1 = new Thread(() =>
            {
                try
                {
                    #region view
                    dLMS_SPECIALTY_COURSE dal = new dLMS_SPECIALTY_COURSE();
                    var myCourseNodes = dal.MyCourse_SelectAll(CONSTANT.currentUser.M_ID);
                    List<Node> nodes = new List<Node>();
                    // Course counts come from the type "1" query, keyed by course id. A course
                    // missing from the dictionary shows 0, because TryGetValue sets its out value
                    // to 0 on a miss. For example, course "12" with no entry becomes "Name[0]".
                    var countDict = GetCount(currentTab,"1",false);
                    if (CONSTANT.isDrareren)
                    {
                        var dt = dal.MyCourse_SelectSpecialty(CONSTANT.currentUser.M_ID);
                        // Specialty counts come from the type "0" query, keyed by specialty id.
                        // They are read from that query and are not summed from the course nodes
                        // below.
                        var specCountDict = GetCount(currentTab, "0", false);
                        foreach (DataRow specNode in dt.Rows)
                        {
                            String specId = specNode["specialtyId"].ToString();
                            Node specNd = new Node();
                            specNd.Expanded = true;
                            specNd.Tag = specId;
                            int count = 0;
                            specCountDict.TryGetValue(specId,out count);
                            specNd.Text = specNode["specialtyName"].ToString() + "[" + count + "]";
                            specNd.DataKey = "0";
                            // Course rows are matched to a specialty by comparing specialtyId as
                            // strings. In this branch, a course whose specialtyId is missing from
                            // the specialty table gets no node.
                            var enumMyCourses = myCourseNodes.AsEnumerable().Where(r => r["specialtyId"].ToString() == specId);
                            foreach (var course in enumMyCourses)
                            {
                                String id = course["courseId"].ToString();
                                Node courseNd = new Node();
                                courseNd.Expanded = true;
                                count=0;
                                courseNd.Tag = id;
                                countDict.TryGetValue(id, out count);
                                courseNd.Text = course["courseName"].ToString() + "[" + count + "]";
                                courseNd.DataKey = "1";
                                specNd.Nodes.Add(courseNd);
                            }
                            nodes.Add(specNd);
                        }

                        updateStatus(nodes);
                    }
                    else
                    {
                        foreach (DataRow dr in myCourseNodes.Rows)
                        {
                            String id = dr["courseId"].ToString();
                            Node courseNd = new Node();
                            courseNd.Expanded = true;
                            courseNd.Tag = id;
                            int count = 0;
                            countDict.TryGetValue(id, out count);
                            courseNd.Text = dr["courseName"].ToString() + "[" + count + "]";
                            courseNd.DataKey = "1";
                            nodes.Add(courseNd);
                        }
                        updateStatus(nodes);
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    errorMsg("目录树加载时出现错误:" + ex.Message);
                }
            });
            t1.Start();
        }
        /// <summary>
        /// Runs the tab's query without an id, passing only the id type and the flag, and turns the
        /// result into a dictionary. A tab code outside "0" to "3" leaves dt null, which yields an
        /// empty dictionary, so every node then shows 0.
        /// </summary>
        private Dictionary<string,int> GetCount(string currentTab, string type, bool isShowUp)
        {
            DataTable dt=null;
            switch (currentTab)
            {
                case "0"://课程
                    dLMS_SCORM_COURSE SC_dal = new dLMS_SCORM_COURSE();
                    dt = SC_dal.CourseInfo_SelectByLmsCourseID(type, isShowUp, CONSTANT.currentUser.M_ID);
                    break;

                case "1"://知识点
                    dLMS_SCORM_KNOWLEAGE SK_dal = new dLMS_SCORM_KNOWLEAGE();
                    dt = SK_dal.SelectByCourseId(type, isShowUp, CONSTANT.currentUser.M_ID);
                    break;

                case "2"://专题网站
                    dLMS_RESOURCE_WEBSITE RW_dal = new dLMS_RESOURCE_WEBSITE();
                    dt = RW_dal.SelectByCourseId(type, isShowUp, CONSTANT.currentUser.M_ID);
                    break;

                case "3"://专题文档
                    dLMS_RESOURCE_DOC RD_dal = new dLMS_RESOURCE_DOC();
                    dt = RD_dal.SelectByCourseId(type, isShowUp);
                    break;
            }
            return GetCount(dt);
        }

        /// <summary>
        /// Maps the first column, as text, to the second column, as an int. For example, a row
        /// ("12", 5) gives dict["12"] = 5. A repeated key keeps the value of its last row, and a
        /// database null in the count column makes Convert.ToInt32 throw into the caller's catch.
        /// </summary>
        private Dictionary<string,int> GetCount(DataTable table)
        {
            Dictionary<string, int> dict = new Dictionary<string, int>();
            if (table == null)
                return dict;
            foreach (var row in table.AsEnumerable())
            {
                dict[row[0].ToString()] = Convert.ToInt32(row[1]);
            }
            return dict;
        }

        public void advTreeBind_sourceShare(string currentTab, Action<List<Node>> updateStatus, Action<string> errorMsg)
        {
            // Reads the current user's tree from "user_<id>.json" in the user's app data folder
            // and mirrors it as nodes. During the build, each leaf stores its resource count in
            // DataKey as an int and each branch stores 0. setNodeName then replaces branch values
            // with summed counts and appends the "[n]" suffix to every top-level and nested node.
            t1 = new Thread(() =>
            {
                try
                {
                    #region view
                    // A missing or unreadable file throws here, and the catch reports it as a
                    // tree-loading error.
                    StreamReader sr = new StreamReader(Path.Combine(CONSTANT.userAppDataDirectory, "user_" + CONSTANT.currentUser.M_ID + ".json"));
                    JsonSerializer serializer = new JsonSerializer();
                    // The converter reads JavaScript-style date constructors, and
                    // NullValueHandling.Ignore leaves members at their defaults when the JSON
                    // value is null.
                    serializer.Converters.Add(new Newtonsoft.Json.Converters.JavaScriptDateTimeConverter());
                    serializer.NullValueHandling = NullValueHandling.Ignore;
                    JsonReader reader = new JsonTextReader(sr);
                    List<TreeItem> tree = new List<TreeItem>();
                    tree = serializer.Deserialize<List<TreeItem>>(reader);
                    List<Node> nodes = new List<Node>();
                    // A null or empty tree skips the count query entirely, and updateStatus still
                    // receives an empty list.
                    if (tree != null && tree.Count > 0)
                    {
                        // One dictionary of counts per course id, built with type "1", serves
                        // every leaf in the tree, however deep.
                        var countDict = GetCount(currentTab, "1", false);
                        foreach (TreeItem tItem in tree)
                        {
                            Node nd = new Node();
                            nd.Expanded = true;
                            nd.Tag = tItem.id;
                            nd.Text = tItem.name;
                            nd.Name = tItem.name;
                            // A node with children counts as a branch. A null child list throws
                            // here and ends up in the catch.
                            if (tItem.child.Count > 0)
                            {
                                nd.DataKey = 0;
                                getNodeList(currentTab, nd, tItem.child, countDict);
                            }
                            else
                            {
                                int count = 0;
                                countDict.TryGetValue(tItem.id, out count);
                                // A leaf's count is stored as an int in DataKey. setNodeName and
                                // getNodeLinkSourceCount later read it back with int.Parse on its
                                // ToString.
                                nd.DataKey = count;
                            }
                            nodes.Add(nd);
                        }
                        //加载资源总数
                        setNodeName(nodes);
                    }

                    // Called once with the full tree, after the count suffixes have been added.
                    updateStatus(nodes);
                    #endregion
                }
                catch (Exception ex)
                {
                    errorMsg("目录树加载时出现错误:" + ex.Message);
                }
            });
            t1.Start();
        }

        private void getNodeList(string currentTab, Node fatherNode, List<TreeItem> childTreeItems, Dictionary<string,int> dictCourse)
        {
            // Walks the JSON children depth-first in file order and adds each node to its parent
            // before recursing. Branches get DataKey 0, and leaves get their count from
            // dictCourse, or 0 when their id is absent. currentTab is only passed down and is not
            // used for lookups.
            foreach (TreeItem item in childTreeItems)
            {
                Node nd = new Node();
                nd.Expanded = true;
                nd.Tag = item.id;
                nd.Text = item.name;
                nd.Name = item.name;
                if (item.child.Count > 0)
                {
                    nd.DataKey = 0;
                    fatherNode.Nodes.Add(nd);
                    getNodeList(currentTab, nd, item.child, dictCourse);
                }
                else
                {
                    int count = 0;
                    dictCourse.TryGetValue(item.id, out count);
                    nd.DataKey = count;
                    fatherNode.Nodes.Add(nd);
                }
            }
        }

        /// <summary>
        /// Adds the "[n]" suffix to each top-level node: a branch shows the sum of every leaf below
        /// it, and a leaf shows its own count. For example, branch A with leaves 3 and 4 becomes
        /// "A[7]" with DataKey "7". The suffix is appended to Text, so running this twice on the
        /// same nodes would add a second bracket.
        /// </summary>
        private void setNodeName(List<Node> ndList)
        {
            int allCount = 0;
            foreach (Node nd in ndList)
            {
                if (nd.HasChildNodes)
                {
                    int count = getNodeLinkSourceCount(nd.Nodes);
                    allCount += count;
                    nd.Text += "[" + count + "]";
                    nd.DataKey = count.ToString();
                }
                else
                {
                    // Leaf DataKey holds the int count set during the build, so parsing its text
                    // recovers it.
                    allCount += int.Parse(nd.DataKey.ToString());
                    nd.Text += "[" + nd.DataKey.ToString() + "]";
                }
            }
        }

        /// <summary>
        /// Sums leaf counts post-order, labelling every nested node on the way and returning the
        /// total to its caller. For example, branch B holding branch C (leaves 1 and 2) and a leaf
        /// 5 becomes "C[3]" and "B[8]", and 8 is returned.
        /// </summary>
        private int getNodeLinkSourceCount(NodeCollection nds)
        {
            int allCount = 0;
            foreach (Node nd in nds)
            {
                if (nd.HasChildNodes)
                {
                    int count = getNodeLinkSourceCount(nd.Nodes);
                    allCount += count;
                    nd.Text += "[" + count + "]";
                    nd.DataKey = count.ToString();
                }
                else
                {
                    // Leaves add their stored count unchanged. A non-numeric DataKey would make
                    // int.Parse throw.
                    allCount += int.Parse(nd.DataKey.ToString());
                    nd.Text += "[" + nd.DataKey.ToString() + "]";
                }
            }
            return allCount;
        }
        /// <summary>
        /// 异步更新章节Text内容
        /// </summary>
        /// <param name="nd"></param>
        /// <param name="currentTab"></param>
        public void updateAdvTreeNodeText(Node nd, string currentTab, Action<string> updateStatus, Action<string> errorMsg)
        {
            // Recomputes one node's label on a worker thread and sends "Name[n]" to updateStatus.
            // DataKey "0" marks a specialty, queried by specialty id with type "0"; any other
            // value is treated as a course and queried with type "1". A null node sends nothing.
            t1 = new Thread(() =>
            {
                try
                {
                    #region view
                    dLMS_SCORM_COURSE SC_dal = new dLMS_SCORM_COURSE();
                    dLMS_SCORM_KNOWLEAGE SK_d = new dLMS_SCORM_KNOWLEAGE();
                    dLMS_RESOURCE_WEBSITE RW_dal = new dLMS_RESOURCE_WEBSITE();
                    dLMS_RESOURCE_DOC RD_dal = new dLMS_RESOURCE_DOC();
                    dLMS_SPECIALTY_COURSE dal = new dLMS_SPECIALTY_COURSE();
                    String text = string.Empty;
                    int count = 0;
                    if (nd != null)
                    {
                        if (nd.DataKey.ToString() == "0")
                        {

                            DataTable dt = dal.MyCourse_SelectBySpecialtyId(nd.Tag.ToString(), CONSTANT.currentUser.M_ID);
                            // The name comes from the first returned row. An empty result throws
                            // IndexOutOfRangeException, which the catch reports as an update
                            // error.
                            text = dt.Rows[0]["specialtyName"].ToString();
                            switch (currentTab)
                            {
                                case "0"://课程
                                    // Here the count is the number of rows the id query returns,
                                    // not a count column as in GetCount.
                                    count = SC_dal.CourseInfo_SelectByLmsCourseID(nd.Tag.ToString(), "0", false, CONSTANT.currentUser.M_ID).Rows.Count;
                                    break;

                                case "1"://知识点
                                    count = SK_d.SelectByCourseId(nd.Tag.ToString(), "0", false, CONSTANT.currentUser.M_ID).Rows.Count;
                                    break;

                                case "2"://专题网站
                                    count = RW_dal.SelectByCourseId(nd.Tag.ToString(), "0", false, CONSTANT.currentUser.M_ID).Rows.Count;
                                    break;

                                case "3"://专题文档
                                    count = RD_dal.SelectByCourseId(nd.Tag.ToString(), "0", false).Rows.Count;
                                    break;
                            }
                            text += "[" + count.ToString() + "]";
                        }
                        else
                        {
                            // Any DataKey other than "0" is looked up as a course id.
                            DataTable dt =dal.MyCourse_SelectByCourseID(nd.Tag.ToString(), CONSTANT.currentUser.M_ID);
                            text = dt.Rows[0]["courseName"].ToString();
                            switch (currentTab)
                            {
                                case "0"://课程
                                    count = SC_dal.CourseInfo_SelectByLmsCourseID(nd.Tag.ToString(), "1", false, CONSTANT.currentUser.M_ID).Rows.Count;
                                    break;

                                case "1"://知识点
                                    count = SK_d.SelectByCourseId(nd.Tag.ToString(), "1", false, CONSTANT.currentUser.M_ID).Rows.Count;
                                    break;

                                case "2"://专题网站
                                    count = RW_dal.SelectByCourseId(nd.Tag.ToString(), "1", false, CONSTANT.currentUser.M_ID).Rows.Count;
                                    break;

                                case "3"://专题文档
                                    // The document query again takes no user id.
                                    count = RD_dal.SelectByCourseId(nd.Tag.ToString(), "1", false).Rows.Count;
                                    break;
                            }
                            text += "[" + count.ToString() + "]";
                        }
                        // Sent only when both the name lookup and the count succeeded.
                        updateStatus(text);
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    errorMsg("更新时出现错误:" + ex.Message);
                }
            });
            t1.Start();
        }

        public void updateAdvTreeNodeText_shareSource(Node nd, string currentTab, Action<string> updateStatus, Action<string> errorMsg)
        {
            // Relabels a node of the shared tree. The name comes from nd.Name, which holds the
            // bare JSON name without the bracket that setNodeName appended to Text, so repeated
            // updates do not pile up suffixes. The count always uses id type "1", whether the node
            // is a branch or a leaf.
            t1 = new Thread(() =>
            {
                try
                {
                    #region view
                    dLMS_SCORM_COURSE SC_dal = new dLMS_SCORM_COURSE();
                    dLMS_SCORM_KNOWLEAGE SK_d = new dLMS_SCORM_KNOWLEAGE();
                    dLMS_RESOURCE_WEBSITE RW_dal = new dLMS_RESOURCE_WEBSITE();
                    dLMS_RESOURCE_DOC RD_dal = new dLMS_RESOURCE_DOC();
                    String text = string.Empty;
                    int count = 0;
                    if (nd != null)
                    {
                        text = nd.Name;
                        switch (currentTab)
                        {
                            case "0"://课程
                                count = SC_dal.CourseInfo_SelectByLmsCourseID(nd.Tag.ToString(), "1", false, CONSTANT.currentUser.M_ID).Rows.Count;
                                break;

                            case "1"://知识点
                                count = SK_d.SelectByCourseId(nd.Tag.ToString(), "1", false, CONSTANT.currentUser.M_ID).Rows.Count;
                                break;

                            case "2"://专题网站
                                count = RW_dal.SelectByCourseId(nd.Tag.ToString(), "1", false, CONSTANT.currentUser.M_ID).Rows.Count;
                                break;

                            case "3"://专题文档
                                count = RD_dal.SelectByCourseId(nd.Tag.ToString(), "1", false).Rows.Count;
                                break;
                        }
                        // The count is the row total for the node's own id only; it is not summed
                        // over child nodes as in setNodeName.
                        text += "[" + count.ToString() + "]";
                        updateStatus(text);
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    errorMsg("更新时出现错误:" + ex.Message);
                }
            });
            t1.Start();
        }
        /// <summary>
        /// 异步更新资源的上传状态文本
        /// </summary>
        /// <param name="lmsId"></param>
        /// <param name="lmsIdType"></param>
        /// <param name="currentTab"></param>
        public void updateUploadStatusText(string lmsId, string lmsIdType, string currentTab, Action<int, int> updateStatus, Action<string> errorMsg)
        {
            // Reports two numbers for one id through updateStatus: the rows from the query with
            // the flag set, and the rows from the query with it cleared, minus that first number.
            // For example, 3 and 10 rows are reported as (7, 3), in the order (noCount, hasCount).
            // Tab "3" does nothing, so neither callback runs.
            t1 = new Thread(() =>
            {
                try
                {
                    #region view
                    dLMS_SCORM_COURSE SC_dal = new dLMS_SCORM_COURSE();
                    dLMS_SCORM_KNOWLEAGE SK_d = new dLMS_SCORM_KNOWLEAGE();
                    dLMS_RESOURCE_WEBSITE RW_dal = new dLMS_RESOURCE_WEBSITE();
                    dLMS_RESOURCE_DOC RD_dal = new dLMS_RESOURCE_DOC();
                    int noCount = 0;
                    int hasCount = 0;
                    switch (currentTab)
                    {
                        case "0"://课程
                            hasCount = SC_dal.CourseInfo_SelectByLmsCourseID(lmsId, lmsIdType, true, CONSTANT.currentUser.M_ID).Rows.Count;
                            // The subtraction assumes the flagged query returns a subset of the
                            // unflagged one; otherwise noCount could go negative.
                            noCount = SC_dal.CourseInfo_SelectByLmsCourseID(lmsId, lmsIdType, false, CONSTANT.currentUser.M_ID).Rows.Count - hasCount;
                            updateStatus(noCount, hasCount);
                            break;

                        case "1"://知识点
                            hasCount = SK_d.SelectByCourseId(lmsId, lmsIdType, true, CONSTANT.currentUser.M_ID).Rows.Count;
                            noCount = SK_d.SelectByCourseId(lmsId, lmsIdType, false, CONSTANT.currentUser.M_ID).Rows.Count - hasCount;
                            updateStatus(noCount, hasCount);
                            break;

                        case "2"://专题网站
                            hasCount = RW_dal.SelectByCourseId(lmsId, lmsIdType, true, CONSTANT.currentUser.M_ID).Rows.Count;
                            noCount = RW_dal.SelectByCourseId(lmsId, lmsIdType, false, CONSTANT.currentUser.M_ID).Rows.Count - hasCount;
                            updateStatus(noCount, hasCount);
                            break;

                        case "3"://专题文档
                            break;
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    errorMsg("更新时出现错误:" + ex.Message);
                }
            });
            t1.Start();
        }

        /// <summary>
        /// Compares for equality with Running, so a thread that is Unstarted, blocked in
        /// WaitSleepJoin or Stopped reports false. Only the latest thread in t1 is checked.
        /// </summary>
        public bool IsThreadRun()
        {
            bool ret = false;
            if (t1 != null)
            {
                if (t1.ThreadState == System.Threading.ThreadState.Running)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Aborts only the thread in t1. Where Abort is supported, the ThreadAbortException reaches
        /// the worker's catch(Exception), so errorMsg is still called with its message.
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
