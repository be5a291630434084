/*
 * Points the data layer at a SQLite file and, if the file does not exist yet, creates it with the
 * four tables the data-access classes use: questions, system parameters, attachments and upload
 * records. The connection string goes into Db.DataSource before the existence check, so it is set
 * on every call. This must happen before Db.Context is first read, because the session is built
 * from that value only once.
 */
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace ExamQueCollect.DataAccess.Common
{
    public class CreateSqliteHelper
    {
        public static void CreateSqlite(string dataSource)
        {
            SQLiteConnectionStringBuilder conBuilder = new SQLiteConnectionStringBuilder();
            conBuilder.DataSource = dataSource;
            string connectionString = conBuilder.ToString();
            Db.DataSource = connectionString;
            // An existing file is used as is; its tables are neither created nor checked.
            if (File.Exists(dataSource))
            {
                return;
            }
            SQLiteConnection.CreateFile(dataSource);
            using (var sqlite = new SQLiteConnection(connectionString))
            {
                sqlite.Open();
                // The whole script goes in one command, and System.Data.SQLite runs each
                // semicolon-separated CREATE TABLE in turn.
                SQLiteCommand sqlCmd = new SQLiteCommand(sqlite)
                {
                    CommandText = createTabelStr,
                    CommandType = CommandType.Text,
                };
                sqlCmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Schema for a new database. Question rows hold both original questions and sub-questions,
        /// told apart by ChildType and linked through ParentId. SystemParam is a name/value table
        /// keyed by an autoincrement Id. Attach and UploadFile point back to a question through
        /// QuesitonId and QuestionId respectively.
        /// </summary>
        private static string createTabelStr = @"
CREATE TABLE Question( 
    Id          VARCHAR(50)     PRIMARY KEY  NOT NULL,--主键
    ItemType  INT,--课程或者章节类型 0：课程 1：章节
    ItemTypeId    VARCHAR(50),--课程或者章节id
    QuestionType INT ,--题型 1:单选题 2:多选题 3:填空题 4: 判断题 5: 简答题
    Title       TEXT,--试题题目
    DifficultyLevel INT,--试题难度 0：低 1：中 2：高
    OptionNumber INT ,--选项个数
    Answer       TEXT,--试题答案
    Analysis       TEXT,--试题解析
    Keyword     VARCHAR(120),--关键字
    SuitableCourse       VARCHAR(120),--适用课程
    SuitableEducation       VARCHAR(120),--适用学历层次
    SuitableArea       VARCHAR(120),--适用地区
    KnowledgePoint       VARCHAR(120),--知识点
    Contributor       VARCHAR(120),--贡献者名字
    ContributorUnit       VARCHAR(120),--贡献者单位
    SuitableSchoolType       VARCHAR(120),--适用学校类型 默认：中职
    Year INT ,--年份
    CreateTime       VARCHAR(30),--创建时间 格式：yyyy-MM-dd HH:mm:ss
    SourceType INT ,--来源 0:本地资源 1：云端
    AnswerState INT ,--学生答案要求状态 0：在线作答+附件  1：在线作答
    ChildType INT,--是否是子题 0：原题 1：子题
    ParentId VARCHAR(50) ,--父题ID
    Sequence INT ,--子题序号
    QuestionStatus INT ,--上传状态
    IsBatch BOOLEAN,--是否批量
    IsComplete BOOLEAN,--是否已完成
    ExtentOne      TEXT,--扩展字段1
    ExtentTwo      TEXT,--扩展字段2
    ExtentThree    TEXT--扩展字段3
);
CREATE TABLE SystemParam ( 
                                        Id             INTEGER      NOT NULL
                                                                    PRIMARY KEY AUTOINCREMENT,
                                        ParameterName  VARCHAR( 50 ),
                                        ParameterValue VARCHAR( 500 ),
                                        Description    VARCHAR( 100 ) 
                                    );
CREATE TABLE [Attach] ( 
    FileId       VARCHAR( 50 )    PRIMARY KEY,
    QuesitonId   VARCHAR( 50 )    NOT NULL,
    FileName     VARCHAR( 2000 )  NOT NULL,
    FileSize     INTEGER          NOT NULL
                                  DEFAULT ( 0 ),
    ExtentOne    TEXT,
    ExtentTwo    TEXT,
    ExtentThree  TEXT 
);
CREATE TABLE UploadFile ( 
    FileId       VARCHAR( 50 )    PRIMARY KEY
                                  NOT NULL
                                  UNIQUE,
    QuestionId   VARCHAR( 50 )    NOT NULL,
    UploadFileId VARCHAR(255),
    FileName     VARCHAR( 2000 )  NOT NULL,
    UploadStatus INT              NOT NULL,
    FileSize     INTEGER          NOT NULL 
);
";
    }
}
