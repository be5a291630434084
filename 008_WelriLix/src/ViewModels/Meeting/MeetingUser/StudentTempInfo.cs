/*
 * Internal data holder with settable properties and no logic; StudentInfos stays null until it is
 * assigned.
 */
using System.Collections.Generic;
using WelriLix.PlainObject.DrarerenModel;

namespace WelriLix.ViewModels.Meeting.MeetingUser
{
    /// <summary>
    /// 学生树的一个行政班：班级、年级、校区及其学生
    /// </summary>
    class StudentTempInfo
    {
        public AdminClassInfo AdminClassInfo { get; set; }

        public GradeInfo GradeInfo { get; set; }

        public StudentOrganInfo CampusInfo { get; set; }

        public List<StudentInfo> StudentInfos { get; set; }
    }
}
