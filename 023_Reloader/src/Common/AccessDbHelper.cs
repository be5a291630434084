/*
 * Creates Jet/Access database files and tables through the ADOX and ADODB COM libraries.
 * CreateAccessDb and CreateAccessTable each create the database file with a catalog only when the
 * path does not exist yet. CreateAccessTable then opens an ADODB connection on that file, attaches
 * it to the catalog, appends a table built from the given columns, and detaches again.
 * CreateColumn turns a nested dictionary of name, type and size into ADOX column objects, and
 * CreateCourseResourceFileTable only names a new table after a course id.
 */
using ADOX;
using Reloader.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Reloader.Common
{
    /// <summary>
    /// Access 数据库帮助类
    /// </summary>
    public class AccessDbHelper
    {
        /// <summary>
        /// 创建Access库
        /// </summary>
        /// <param name="filePath">文件存储路径</param>
        /// <returns></returns>
        public static bool CreateAccessDb(string filePath)
        {
            ADOX.Catalog cat = new ADOX.Catalog();
            //判断文件是否存在
            if (!File.Exists(filePath))
            {
                // An existing file is left untouched and reported as true; only a failed Create
                // returns false.
                try
                {
                    // Engine Type=5 selects the Jet 4.0 file format.
                    cat.Create("Provider=Microsoft.Jet.OLEDB.4.0;" +
                        "Data Source=" + filePath + ";Jet OLEDB:Engine Type=5");
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 创建 Access数据表
        /// </summary>
        /// <param name="filePath">文件存储路径</param>
        /// <param name="tableName">数据表名称</param>
        /// <param name="colums">数据列</param>
        public static void CreateAccessTable(string filePath,string tableName,params ADOX.Column[] colums)
        {
            ADOX.Catalog cat = new ADOX.Catalog();
            //判断文件是否存在
            if (!File.Exists(filePath))
            {
                try
                {
                    cat.Create("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath + ";Jet OLEDB:Engine Type=5");
                }
                catch (Exception ex)
                {

                }
            }
            ADODB.Connection cnn = new ADODB.Connection(); //ADODB 是.net引用里面（COM）里面引用
            // The catalog needs an open connection as ActiveConnection before Tables.Append can
            // write the table into the file.
            cnn.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath, null, null, -1);
            cat.ActiveConnection = cnn;
            Table table = new Table();
            table.Name = tableName;
            // Columns are added in the order they were passed.
            foreach (Column cl in colums)
            {
                table.Columns.Append(cl, DataTypeEnum.adVarWChar, 0);
            }
            cat.Tables.Append(table);
            (cat.ActiveConnection as ADODB.Connection).Close();
            // Clearing ActiveConnection after closing releases the catalog's hold on the file.
            cat.ActiveConnection = null;
        }

        /// <summary>
        /// 创建 Access数据库Colum
        /// </summary>
        /// <param name="dictionary">描述列以及数据类型</param>
        /// <returns></returns>
        public static List<Column> CreateColumn(Dictionary<Dictionary<string,DataTypeEnum>,int> dictionary)
        {
            List<Column> cloumList = new List<Column>();
            // An empty outer dictionary yields an empty list.
            if (dictionary.Count > 0)
            {
                foreach (KeyValuePair<Dictionary<string,DataTypeEnum>,int> pair in dictionary)
                {
                    // Each outer key is a dictionary meant to hold one name-type pair; with
                    // several pairs the loops keep the last name and last type, and an empty one
                    // leaves the placeholder name and adVarChar.
                    string clumnName = "clumnName";
                    DataTypeEnum type = DataTypeEnum.adVarChar;
                    int size = 0;
                    Dictionary<string, DataTypeEnum> dic = pair.Key;
                    // The outer value gives the size, but the switch below overrides it for
                    // adInteger (9) and adVarChar (255); for example {"Age": adInteger} mapped to
                    // 50 ends with size 9, while an adVarWChar entry keeps 50.
                    size = pair.Value;
                    foreach (string key in dic.Keys)
                    {
                        clumnName = key;
                    }
                    foreach (DataTypeEnum value in dic.Values)
                    {
                        type = value;
                        switch (type)
                        {
                            case DataTypeEnum.adInteger:
                                size = 9;
                                break;
                            case DataTypeEnum.adVarChar:
                                size = 255;
                                break;
                            default:
                                break;
                        }
                    }
                    Column cll = new ADOX.Column();
                    cll.Name = clumnName;
                    cll.Type = type;
                    cll.DefinedSize = size;
                    cloumList.Add(cll);
                }
            }
            return cloumList;
        }
        /// <summary>
        /// 创建分组的Access数据表
        /// </summary>
        /// <param name="CourseId">课程id</param>
        /// <returns></returns>
        public static ADOX.Table CreateCourseResourceFileTable(string CourseId)
        {
            // The table only gets a name here, with no columns and no catalog; course id 42 gives
            // COURSE_FILE_42.
            ADOX.Table table = new Table();
            table.Name = "COURSE_FILE_" + CourseId;
            return table;
        }
    }
}
