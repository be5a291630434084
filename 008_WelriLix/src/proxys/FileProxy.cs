/*
 * Provides file-record lookups and inserts backed by one static fileInfoDAL shared by all
 * FileProxy instances. GetInstance creates that DAL on first call; the other members use the
 * static field directly, so GetInstance has to run before them.
 */
using System.Collections.Generic;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.DataAccess.Sqlite;
using WelriLix.PlainObject.Sqlite;

///@desc
//文件信息代理类

namespace WelriLix.proxys
{
    public class FileProxy : ProxyBase
    {
        

        #region getInstance
        //  单例
        private static fileInfoDAL dal;

        /**
         * 首次调用，如果不存在单例则实例化一个dal，返回该单例    之后检测不存在话直接返回
         * */
        public static fileInfoDAL GetInstance()
        {
            // Created lazily once; every later call returns the same instance.
            if (dal == null)
            {
                dal = new fileInfoDAL();
            }
            return dal;
        }

        private bool? _isSaveInDB;

        public List<fileInfoModel> _list = new List<fileInfoModel>();
        public FileProxy():base(null){
        }

       

        protected override void Init()
        {
            // Caches all rows in _list; GetAllList below queries the DAL again instead of
            // returning this cache.
            this._list = dal.GetAllList();
        }
        #endregion

        #region function

        /// <summary>
        /// 根据传进来的fildId去数据库查询返回文件路径
        /// </summary>
        /// <param name="fildId"></param>
        /// <returns></returns>
        public string GetFilePath(string fildId)
        {
            // Passes the id straight to the DAL; nothing is looked up in _list.
            return dal.getFilePath(fildId);
        }

        /// <summary>
        /// 根据传进来的fildId查询数据库并返回一个fileInfoModel列表
        /// </summary>
        /// <param name="fildId"></param>
        /// <returns></returns>
        public List<fileInfoModel> GetfileInfo(string fildId)
        {
            return dal.GetFileInfo(fildId);
        }
        #endregion

        #region Insert

        /**  根据传进来的fileInfoModel去数据库添加一条数据
         *   成功返回true，不成功返回false
         */
        public bool Insert(fileInfoModel fInfoData)
        {
            bool back = true;
            // Any nonzero result from the DAL, such as 1, means success; 0 maps to false.
            int bls = dal.Insert(fInfoData);
            if (bls != 0)
            {
                back = true;
            }
            else
            {
                back = false;
            }
            return back;
        }

        #endregion

        #region GetAllList

        // get all fileModel data
        public List<fileInfoModel> GetAllList()
        {
            return dal.GetAllList();
        }

        #endregion
    }
}
