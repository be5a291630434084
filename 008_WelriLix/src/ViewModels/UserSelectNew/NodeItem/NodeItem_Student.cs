/*
 * Student node built from a StudentInfo, whose base info supplies the display name and the user
 * id. When asked for its target, it builds a new User from the id, name and gender code and passes
 * it through OrganDataHelper.CreateItem, so each call returns a fresh object. The icon is the
 * default user frame, chosen by a delegate that tests the gender code.
 */
using System.Windows.Media.Imaging;
using WelriLix.Common.Login;
using WelriLix.Common.Receive;
using WelriLix.mvc.proxys;
using WelriLix.PlainObject.DrarerenModel;
using WelriLix.proxys;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    public class NodeItem_Student : NodeItemBase
    {
        private StudentInfo _studentInfo;

        public override object GetTarget()
        {
           return OrganDataHelper.CreateItem(CreateUser());
        }

        public override NodeItemType ItemType
        {
            get { return NodeItemType.Student;}
        }

        public override string GetId()
        {
            return _studentInfo.BaseInfo.UserId;
        }

        public NodeItem_Student(StudentInfo info)
        {
            _studentInfo = info;
            Name         = _studentInfo.BaseInfo.Name;
        }

        public override BitmapFrame Icon
        {
            get 
            { 
                return UserIconProxy.Instance.GetUserDefaultFrame(()=> UserProxy.GetIsGirl(GetGender()));
            }
        }

        private string GetGender()
        {
            // Maps the gender text to a code: "男" gives "1" and "女" gives "2". Any other value, or
            // a missing info or base info, gives null.
            switch (_studentInfo?.BaseInfo?.Gender)
            {
                case "男":
                {
                    return "1";
                }
                case "女":
                {
                    return "2";
                }
            }
            return null;
        }

        private User CreateUser()
        {
            return new User()
                        {
                            UserNo   = GetId(),
                            UserName = Name,
                            Gender   = GetGender()
                        };
        }
    }
}
