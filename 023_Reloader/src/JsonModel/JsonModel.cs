/*
 * Data contract types for the JSON exchanged with a server when uploading SCORM packages and
 * course websites. The types hold no logic and share no state. Only members marked DataMember take
 * part in data contract serialization, and each property's own lower-case name is the key it maps
 * to, so renaming a property changes the wire format. The two result pairs share a shape:
 * Json_ScormResult and Json_WebSiteResult carry message, status and result, while ScormResult and
 * Result carry id, result and msg. The Description attributes only add labels that can be read
 * through component metadata.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Reloader.JsonModel
{
    /// <summary>
    /// Scorm包上传服务器结果对象
    /// </summary>
    [DataContract]
    public class Json_ScormResult
    {
        /// <summary>
        /// 消息
        /// </summary>
        [DataMember]
        public string message { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public Int32 status { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        [DataMember]
        public string result { get; set; }
    }

    /// <summary>
    /// 服务器返回对象
    /// </summary>
    [DataContract]
    [Description("返回对象")]
    public class ScormResult
    {
        /// <summary>
        /// 服务端scorm课件ID
        /// </summary>
        [DataMember]
        [Description("服务端scorm课件ID")]
        public string id { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        [DataMember]
        [Description("处理结果")]
        public string result { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        [DataMember]
        [Description("消息")]
        public string msg { get; set; }
    }

    /// <summary>
    /// 上传的专业ID列表
    /// </summary>
    [DataContract]
    [Description("专业ID列表")]
    public class specialtyIdList
    {
        /// <summary>
        /// Data contract deserialization does not run constructors, so a message without this key
        /// leaves the property null rather than an empty list.
        /// </summary>
        [DataMember]
        [Description("speIds")]
        public List<string> speIds { get; set; }
    }

    /// <summary>
    /// Metadata for one course website upload, where command chooses which of its parts the server
    /// acts on.
    /// </summary>
    [DataContract]
    [Description("上传的课程网站")]
    public class Json_WebSite
    {
        /// <summary>
        /// Apart from '00', the first digit selects a metadata update and the second a file update.
        /// For example, '10' updates metadata only, and '11' sets both digits and so updates
        /// everything.
        /// </summary>
        [DataMember]
        [Description("操作命令,'00'表示新增加，'11'表示全部更新，'10'表示只更新元数据，'01'表示只更新网站文件")]
        public string command { get; set; }
        [DataMember]
        [Description("主键,服务端生成课程网站ID,如果是更新操作，该项非空，如果是增加操作，需返回该值")]
        public string id { get; set; }
        [DataMember]
        [Description("标题（网站名称）")]
        public string title { get; set; }
        [DataMember]
        [Description("所属专业-课程")]
        public string specialtyCourseId { get; set; }
        [DataMember]
        [Description("关键字")]
        public string keyword { get; set; }
        [DataMember]
        [Description("描述")]
        public string description { get; set; }
        [DataMember]
        [Description("上传者")]
        public string userId { get; set; }
        [DataMember]
        [Description("贡献者")]
        public string contributory { get; set; }
        [DataMember]
        [Description("贡献单位")]
        public string contributoryUnit { get; set; }
        [DataMember]
        [Description("适用课程")]
        public string applyCourse { get; set; }
        [DataMember]
        [Description("网站入口文件名")]
        public string indexPath { get; set; }
        [DataMember]
        [Description("入口文件的KEY")]
        public string itemRef { get; set; }
        /// <summary>
        /// The size is carried as text, so the caller formats the number, and this type fixes no
        /// unit.
        /// </summary>
        [DataMember]
        [Description("网站总大小")]
        public string fileSize { get; set; }
    }
    /// <summary>
    /// 上传课程网站服务器结果对象
    /// </summary>
    [DataContract]
    public class Json_WebSiteResult
    {
        /// <summary>
        /// 消息
        /// </summary>
        [DataMember]
        public string message { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public Int32 status { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        [DataMember]
        public string result { get; set; }
    }

    /// <summary>
    /// 服务器返回对象
    /// </summary>
    [DataContract]
    [Description("返回对象")]
    public class Result
    {
        /// <summary>
        /// 服务端存储网站ID
        /// </summary>
        [DataMember]
        [Description("服务端存储网站ID")]
        public string id { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        [DataMember]
        [Description("处理结果")]
        public string result { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        [DataMember]
        [Description("消息")]
        public string msg { get; set; }
    }
}
