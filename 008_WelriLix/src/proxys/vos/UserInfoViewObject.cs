/*
 * Holds a user's profile fields as bindable properties. Every setter stores its value and then
 * calls OnPropertyChanged with the property's name. CopyBy fills the set from a User in one pass,
 * with one such call per property it assigns.
 */
using WelriLix.Common.Receive;

namespace WelriLix.proxys.vos
{
    /// <summary>
    /// 个人资料窗口的数据
    /// </summary>
    public class UserInfoViewObject : NotifyPropertyVoBase
    {
        /// <summary>
        /// Only the matching property setter writes each of these fields, so assigning a field
        /// directly would skip the OnPropertyChanged call.
        /// </summary>
        private string _userNo;
        private string _userName;
        private string _loginName;
        private string _gender;
        private string _telephone;
        private string _officeTelephone;
        private string _email;
        private string _post;
        private string _department;
        private string _sectorJobs;
        private string _sigature;
        private string _headUrl;

        /// <summary>
        /// There is no equality check here, so setting the same value again still calls
        /// OnPropertyChanged.
        /// </summary>
        public string UserNo { get { return _userNo; } set { _userNo = value; OnPropertyChanged("UserNo"); } }

        public string UserName { get { return _userName; } set { _userName = value; OnPropertyChanged("UserName"); } }

        public string LoginName { get { return _loginName; } set { _loginName = value; OnPropertyChanged("LoginName"); } }

        public string Gender { get { return _gender; } set { _gender = value; OnPropertyChanged("Gender"); } }

        public string Telephone { get { return _telephone; } set { _telephone = value; OnPropertyChanged("Telephone"); } }

        public string OfficeTelephone { get { return _officeTelephone; } set { _officeTelephone = value; OnPropertyChanged("OfficeTelephone"); } }

        public string Email { get { return _email; } set { _email = value; OnPropertyChanged("Email"); } }

        public string Post { get { return _post; } set { _post = value; OnPropertyChanged("Post"); } }

        /// <summary>
        /// 部门
        /// </summary>
        public string Department { get { return _department; } set { _department = value; OnPropertyChanged("Department"); } }

        /// <summary>
        /// 部门职务
        /// </summary>
        public string SectorJobs { get { return _sectorJobs; } set { _sectorJobs = value; OnPropertyChanged("SectorJobs"); } }

        /// <summary>
        /// 个性签名
        /// </summary>
        public string Sigature { get { return _sigature; } set { _sigature = value; OnPropertyChanged("Sigature"); } }

        public string HeadUrl { get { return _headUrl; } set { _headUrl = value; OnPropertyChanged("HeadUrl"); } }

        /// <summary>
        /// 从用户信息复制
        /// </summary>
        public void CopyBy(User user)
        {
            // Goes through the properties rather than the fields, so each of the eleven
            // assignments calls OnPropertyChanged. A null user throws NullReferenceException here,
            // before any property changes.
            UserNo = user.UserNo;
            UserName = user.UserName;
            LoginName = user.LoginName;
            Gender = user.Gender;
            Telephone = user.Telephone;
            OfficeTelephone = user.OfficeTelephone;
            Email = user.Email;
            Post = user.Post;
            // Department takes the user's MainOrgName. SectorJobs is not assigned here, so it
            // keeps whatever value it held before the copy.
            Department = user.MainOrgName;
            Sigature = user.Sigature;
            HeadUrl = user.HeadUrl;
        }
    }
}
