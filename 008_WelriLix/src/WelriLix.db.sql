-- 用户本地数据库（SQLite\WelriLix.db）的建表脚本：登录时为新用户建库执行一次。
-- 表结构为数据库版本1，UpdateHelper.UpdateDb 从版本1起依次升级（重建表、fileInfo唯一索引、
-- thirdMessage表、chatVoice表、消息MsgId等列），所以这里不建 thirdMessage 和 chatVoice。

CREATE TABLE appstatus (
    id        INTEGER      NOT NULL
                           PRIMARY KEY AUTOINCREMENT,
    Name      TEXT         NOT NULL,
    IsDefault CHAR( 1 )    DEFAULT 0,
    Online    CHAR( 1 ),
    Value     TEXT
);

CREATE TABLE chat (
    id          INTEGER       PRIMARY KEY AUTOINCREMENT
                              NOT NULL,
    FromUserNo  CHAR( 50 )    NOT NULL,
    ToUserNo    CHAR( 50 )    NOT NULL,
    MessageType CHAR( 50 ),
    Message     TEXT,
    Mtime       DATETIME      NOT NULL,
    Readed      INTEGER       DEFAULT 0
);

CREATE TABLE groupchat (
    id          INTEGER       PRIMARY KEY AUTOINCREMENT
                              NOT NULL,
    MessageType CHAR( 50 ),
    FromUserNo  CHAR( 50 )    NOT NULL,
    ToUserNo    CHAR( 100 )   NOT NULL,
    Message     TEXT,
    Mtime       DATETIME      NOT NULL,
    Readed      INTEGER
);

CREATE TABLE noticeMessage (
    id          INTEGER       NOT NULL
                              PRIMARY KEY AUTOINCREMENT,
    MessageType CHAR( 50 ),
    FromUserNo  CHAR( 50 )    NOT NULL,
    ToUserNo    TEXT          NOT NULL,
    Mtime       DATETIME,
    Subject     CHAR( 100 ),
    Message     TEXT,
    Readed      INTEGER
);

CREATE TABLE historyMessage (
    id          INTEGER       PRIMARY KEY AUTOINCREMENT
                              NOT NULL,
    Mtime       DATETIME,
    Message     TEXT,
    FromNo      CHAR( 50 ),
    ToNo        CHAR( 100 ),
    FromName    CHAR( 100 ),
    MessageType CHAR( 50 ),
    OrderId     INTEGER       DEFAULT 0
);

CREATE TABLE offlineMessage (
    id      INTEGER      NOT NULL
                         PRIMARY KEY AUTOINCREMENT,
    UserNo  CHAR( 50 ),
    Message TEXT,
    Mtime   CHAR( 50 )
);

CREATE TABLE messageReply (
    id        INTEGER      NOT NULL
                           PRIMARY KEY AUTOINCREMENT,
    ReplyType INT          NOT NULL,
    Message   CHAR( 200 ),
    IsDefault BOOL
);

CREATE TABLE fileInfo (
    id        INTEGER      NOT NULL
                           PRIMARY KEY AUTOINCREMENT,
    fileId    TEXT,
    fileType  TEXT,
    [key]     TEXT,
    name      TEXT,
    size      TEXT,
    sourceUrl TEXT,
    thumbUrl  TEXT,
    width     TEXT,
    height    TEXT,
    status    INTEGER,
    mtime     TEXT
);

CREATE TABLE usersetting (
    id             INTEGER      NOT NULL
                                PRIMARY KEY AUTOINCREMENT,
    UserNo         CHAR( 50 ),
    ParameterName  CHAR( 50 ),
    ParameterValue VARCHAR( 500 ),
    Description    VARCHAR( 100 )
);
CREATE INDEX idx_usersetting_Id ON usersetting ( id );
CREATE INDEX idx_usersetting_ParameterValue ON usersetting ( ParameterValue );
CREATE INDEX idx_usersetting_UserNo ON usersetting ( UserNo );

CREATE TABLE userInfo (
    id         INTEGER     NOT NULL
                           PRIMARY KEY AUTOINCREMENT,
    ordId      INTEGER,
    userNo     CHAR( 50 ),
    userName   CHAR( 100 ),
    password   CHAR( 100 ),
    gender     CHAR( 5 ),
    dayOfBirth CHAR( 20 ),
    telephone  CHAR( 20 ),
    email      CHAR( 50 ),
    post       CHAR( 20 ),
    joinTime   CHAR( 20 ),
    headUrl    CHAR( 20 ),
    sigature   CHAR( 20 ),
    userType   INTEGER,
    createTime INTEGER,
    modifyTime INTEGER,
    removeTag  INTEGER
);
CREATE INDEX idx_userInfo_Id ON userInfo ( id );
CREATE INDEX idx_userInfo_removeTag ON userInfo ( removeTag );
CREATE INDEX idx_userInfo_userNo ON userInfo ( userNo );
CREATE INDEX idx_userInfo_userType ON userInfo ( userType );

CREATE TABLE organiztion (
    id          INTEGER     NOT NULL
                            PRIMARY KEY AUTOINCREMENT,
    OrgType     INTEGER,
    CreateTime  INTEGER,
    RemoveTag   INTEGER,
    OrdId       NUMERIC,
    OrgNo       CHAR( 50 ),
    OrgName     CHAR( 100 ),
    ModifyTime  INTEGER,
    ParentOrgNo CHAR( 50 ),
    Profile     CHAR( 50 )
);
CREATE INDEX idx_organiztion_OrgName ON organiztion ( OrgName );
CREATE INDEX idx_organiztion_OrgNo ON organiztion ( OrgNo );
CREATE INDEX idx_organiztion_ParentOrgNo ON organiztion ( ParentOrgNo );

CREATE TABLE relative (
    id           INTEGER     NOT NULL
                             PRIMARY KEY AUTOINCREMENT,
    orgNo        CHAR( 50 ),
    userNo       CHAR( 50 ),
    relationType CHAR( 50 ),
    OrdId        NUMERIC,
    createTime   INTEGER,
    modifyTime   INTEGER,
    removeTag    INTEGER
);
CREATE INDEX idx_relative_Id ON relative ( id );
CREATE INDEX idx_relative_OrgNo ON relative ( orgNo );
CREATE INDEX idx_relative_userNo ON relative ( userNo );

CREATE TABLE usergroup (
    id          INTEGER        NOT NULL
                               PRIMARY KEY AUTOINCREMENT,
    groupName   CHAR( 50 ),
    naturalName CHAR( 100 ),
    subject     CHAR( 100 ),
    [desc]      CHAR( 100 ),
    maxUsers    INTEGER( 10 ),
    createTime  CHAR( 50 ),
    RemoveTag   INTEGER,
    GroupType   INTEGER DEFAULT 0
);

CREATE TABLE usermember (
    id        INTEGER     NOT NULL
                          PRIMARY KEY AUTOINCREMENT,
    groupName CHAR( 50 ),
    jid       CHAR( 50 ),
    role      INTEGER
);
CREATE INDEX idx_usermember_groupName ON usermember ( groupName );
CREATE INDEX idx_usermember_id ON usermember ( id );

CREATE TABLE discussGroup (
    id          INTEGER        NOT NULL
                               PRIMARY KEY AUTOINCREMENT,
    createTime  CHAR( 50 ),
    groupName   CHAR( 50 ),
    naturalName CHAR( 100 ),
    subject     CHAR( 100 ),
    [desc]      CHAR( 100 ),
    maxUsers    INTEGER
);
