/*
 * Builds the JSON for a file-send request. The user number, password and version are serialized
 * into a UserTokenInfo, encoded by EncryptHelper with EncryptKey.KEYONE, and stored as the token
 * beside the licensee, use type and a list of field name and file type pairs. FileSend and
 * fileTypeList are the input shapes for getJsonValue, while GetJsonValue fills an existing
 * JsonFileSendInfo in place with a one-entry list. addFileLengthToJson then splices a fileLength
 * entry into such a string by text search, not by parsing.
 */
using System;
using System.Collections.Generic;

namespace WelriLix.Common.Request
{
    /// <summary>
    /// 发送文件
    /// </summary>
    public class FileSend
    {
        public string userNo { get; set; }

        public string passwd { get; set; }

        public string cversion { get; set; }

        public string licensee { get; set; }

        public WelriLix.PlainObject.Enum.FileUserType useType { get; set; }

        public System.Collections.Generic.List<fileTypeList> fileTypeList { get; set; }
        
    }

    public class fileTypeList
    {
        public string fieldName { get; set; }

        public WelriLix.PlainObject.Enum.FileType fileType { get; set; }

    }

    /// <summary>
    /// 发送文件  依据业务区分不同的政策
    /// </summary>
    public class RequestJsonFileSend
    {
        public static string getJsonValue(FileSend fileSendData)
        {
            PlainObject.File.JsonFileSendInfo model = new PlainObject.File.JsonFileSendInfo();

            //用户信息
            model.Token = GetUserTokenValue(fileSendData.userNo, fileSendData.passwd, fileSendData.cversion);

            model.Licensee = fileSendData.licensee;

            model.FileUserType = fileSendData.useType;

            //文件列表
            model.LstFileType = new List<PlainObject.File.JsonFileTypeList>();
            // fileTypeList must be non-null, and so must each fieldName, since it is trimmed; an
            // empty list yields an empty LstFileType.
            for (int i = 0; i < fileSendData.fileTypeList.Count; i++)
            {
                model.LstFileType.Add(new PlainObject.File.JsonFileTypeList()
                {
                    FieldName = fileSendData.fileTypeList[i].fieldName.Trim(),
                    FileType = fileSendData.fileTypeList[i].fileType
                });
            }


            return Newtonsoft.Json.JsonConvert.SerializeObject(model);
        }


        /// <summary>
        /// 获取文件发送的Json字符串
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static string GetJsonValue(PlainObject.File.JsonFileSendInfo info)
        {
            //用户信息
            info.Token = GetUserTokenValue(info.UserNo, info.Password, info.Cversion);

            //文件列表
            info.LstFileType = new List<PlainObject.File.JsonFileTypeList>();

            // Replaces any list already on info with one entry built from FileName and FileType,
            // left untrimmed unlike in getJsonValue.
            info.LstFileType.Add(new PlainObject.File.JsonFileTypeList()
            {
                FieldName = info.FileName,
                FileType = info.FileType
            });


            return Newtonsoft.Json.JsonConvert.SerializeObject(info);
        }

        public static string addFileLengthToJson(string jsonValue, string fileLength)
        {
            // Keeps the text before the first }]} and reattaches it with the length:
            // {"A":[{"B":1}]} with "10" becomes {"A":[{"B":1,'fileLength':10}]}; anything after
            // that first }]} is dropped.
            return (jsonValue.Split(new string[] { "}]}" }, StringSplitOptions.None)[0].ToString().Trim() + ",'fileLength':" + fileLength.Trim() + "}]}").Trim(); ;
        }

        /// <summary>
        /// 对用户信息进行加密
        /// </summary>
        /// <param name="userNo"></param>
        /// <param name="password"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static string GetUserTokenValue(string userNo, string password, string version)
        {
            // The three credentials are serialized to one JSON object first, then that whole
            // string is encoded and trimmed to form the token.
            string userTokenJson = Newtonsoft.Json.JsonConvert.SerializeObject(new PlainObject.MvcModel.UserTokenInfo() { UserNo = userNo, Password = password, Cversion = version });

            EncryptHelper encryption = new EncryptHelper();
            return encryption.Encode(userTokenJson, WelriLix.Common.EncryptKey.KEYONE).Trim();
        }
    }
}
