/*
 * Builds the data sources for the document editor's two type pickers, resource types and material
 * types. Each is a new list that starts with a placeholder entry with an empty Id, followed by
 * whatever the shared CONSTANT.DocumentConfigInfo holds.
 */
using Reloader.JsonModel;
using Reloader.Model;
using System.Collections.Generic;

namespace Reloader.EditDocument
{
    /// <summary>
    /// 文档编辑辅助类
    /// </summary>
    internal class EditDocumentHelper
    {
        /// <summary>
        /// 获取文档编辑器中资源类型数据源
        /// </summary>
        /// <returns>资源类型集合</returns>
        public static IEnumerable<DocumentType> GetResourceTypes()
        {
            List<DocumentType> lstResourceType = new List<DocumentType>();
            // Added before the configured types, so the placeholder is always the first item, at
            // index 0.
            lstResourceType.Add(GetSelectType());
            // When the config or its list is null, the result holds only the placeholder instead
            // of failing.
            if (CONSTANT.DocumentConfigInfo != null && CONSTANT.DocumentConfigInfo.ResourceTypeList != null)
            {
                lstResourceType.AddRange(CONSTANT.DocumentConfigInfo.ResourceTypeList);
            }
            return lstResourceType;
        }

        /// <summary>
        /// 获取文档编辑器中素材类型数据源
        /// </summary>
        /// <returns>素材类型集合</returns>
        public static IEnumerable<DocumentType> GetMatter()
        {
            List<DocumentType> lstDocumentType = new List<DocumentType>();
            lstDocumentType.Add(GetSelectType());
            // Same null guard as for resource types, applied to the material list.
            if (CONSTANT.DocumentConfigInfo != null && CONSTANT.DocumentConfigInfo.MaterialTypeList != null)
            {
                lstDocumentType.AddRange(CONSTANT.DocumentConfigInfo.MaterialTypeList);
            }
            return lstDocumentType;
        }

        /// <summary>
        /// 获取请选择项
        /// </summary>
        /// <returns>返回实体</returns>
        private static DocumentType GetSelectType()
        {
            // A new instance is made per call, so the two lists never share one placeholder
            // object.
            return new DocumentType
            {
                Id = string.Empty,
                Name = "请选择"
            };
        }
    }
}
