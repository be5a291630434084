/*
 * Describes one upload to the file server. Only the members marked JsonProperty (token, licensee,
 * useType, fileId, fileTypeList) go into the JSON body; UserNo, Password, Cversion, FilePath,
 * FileName and FileType are JsonIgnore and stay on the local object. Each new instance gets its
 * own random FileId, and FileName is worked out from FilePath on every read.
 */
namespace WelriLix.PlainObject.File
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Enum;

    /// <summary>
    /// 上传文件时发给文件服务器的信息；用户信息只以Token发送
    /// </summary>
    public class JsonFileSendInfo
    {
        public JsonFileSendInfo()
        {
            // Each instance starts with a fresh GUID in the 36-character hyphenated form, so the
            // caller sets FileId only to reuse an existing id.
            FileId = Guid.NewGuid().ToString();
        }

        [JsonIgnore]
        public string UserNo { get; set; }

        [JsonIgnore]
        public string Password { get; set; }

        [JsonIgnore]
        public string Cversion { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("licensee")]
        public string Licensee { get; set; }

        [JsonProperty("useType")]
        public FileUserType FileUserType { get; set; }

        [JsonProperty("fileId")]
        public string FileId { get; set; }

        /// <summary>
        /// 本地文件路径
        /// </summary>
        [JsonIgnore]
        public string FilePath { get; set; }

        /// <summary>
        /// 文件名，取自FilePath
        /// </summary>
        [JsonIgnore]
        public string FileName
        {
            // Path.GetFileName keeps the part after the last directory separator, e.g.
            // "C:\docs\a.pdf" gives "a.pdf"; a null FilePath gives null.
            get { return System.IO.Path.GetFileName(FilePath); }
        }

        [JsonIgnore]
        public FileType FileType { get; set; }

        [JsonProperty("fileTypeList")]
        public List<JsonFileTypeList> LstFileType { get; set; }
    }

    /// <summary>
    /// One entry of fileTypeList, pairing a form field name with the FileType sent for it.
    /// </summary>
    public class JsonFileTypeList
    {
        [JsonProperty("fieldName")]
        public string FieldName { get; set; }

        [JsonProperty("fileType")]
        public FileType FileType { get; set; }
    }
}
