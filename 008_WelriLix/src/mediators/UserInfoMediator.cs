/*
 * Backs the popup that shows one user's details, keyed by the user number given to the
 * constructor. InitUI binds the form to a single UserInfoViewObject, fills it from UserProxy's
 * cached user and loads the user's avatar. RefreshUI reacts to three notifications, and each acts
 * only when it concerns the user shown here. SetFriendUserInfo is the one place that copies a User
 * into the bound object and derives the display fields from it. The refresh button and each load
 * also send a "loadUserInfo" notification for the same user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using WelriLix.PlainObject.Enum;
using WelriLix.core;
using WelriLix.proxys;
using WelriLix.Common.Receive;
using WelriLix.Common;
using WelriLix.mvc.proxys;
using WelriLix.DataAccess.XMPP;
using WelriLix.PlainObject;
using WelriLix.proxys.vos;
namespace WelriLix.mediators
{
  public  class UserInfoMediator:PopUpMangerMediator 
    {
      //查看/编辑 详细信息窗口
      private string _userId;
      /// <summary>
      /// The single object bound as the form's DataContext; every update writes into this instance
      /// rather than replacing it.
      /// </summary>
      UserInfoViewObject infoData = new UserInfoViewObject();
      public UserInfoMediator(string winname, UserInfoForm ui, string userid, string currentuserno)
        : base(winname, ui)
    {
              this._userId = userid;
    }
      /// <summary>
      /// Clears the id, detaches the refresh handler, removes this window's entry from the popup
      /// manager under its Key, and then runs the base disposal.
      /// </summary>
      public override void Dispose()
      {
          _userId = null;
          UserInfoForm form= getUI();
          form.btnrefresh.Click -=new RoutedEventHandler(btnrefresh_Click);
          PopWindowMangerProxy.Instance.Dispose(this.Key);
          base.Dispose();
      }
      
      //为了方便自身使用，再定义一个方法
      public UserInfoForm getUI()
      {
          // Returns null if the view passed to the base is not a UserInfoForm.
          return this._viewUI as UserInfoForm;
      }
      /// <summary>
      /// 关注类型的通知
      /// </summary>
      /// <returns></returns>
      public override List<string> LstNotification()
      {
          // These names must match the cases handled in RefreshUI.
          return new List<string> { 
            "_refreshUserInfo",
              "_updateSigature",  
              "UserHeaderChanged"
          };
      }
      /// <summary>
      /// 刷新UI界面
      /// </summary>
      /// <param name="action"></param>
      public override void RefreshUI(INotification action)
      {
          base.RefreshUI(action);
          // Every case compares against _userId, so notifications about other users leave this
          // window unchanged.
          switch (action.GetNotificationType())
          {
              case "_refreshUserInfo":
                  User fuser = action.GetBody() as User;
                  if (this._userId == fuser.UserNo)
                  {
                      SetFriendUserInfo(fuser);
                  }
                  break;
              case "_updateSigature":
                  // A signature change reloads this window only when it is showing the logged-in
                  // user.
                  if (this._userId == UserProxy.Instance.CurrentUserNo)
                  {
                      this.loadUserInfo();
                  }
                  break;
              case "UserHeaderChanged":
                  string userno = action.GetBody().ToString();
                  if (_userId == userno)
                  {
                      LoadUserIcon(userno);
                  }
                  break;
          }
      }

      /// <summary>
      /// Hides the login-name panel and binds the view object before any data is loaded.
      /// </summary>
      protected override void InitUI()
      {
          base.InitUI();
          getUI().StackLoginName.Visibility = System.Windows.Visibility.Collapsed;
          getUI().DataContext = this.infoData;
          // The button is wired and the data loaded only when a facade is present.
          if (this._facde != null)
          {
              UserInfoForm ui = getUI();
              ui.btnrefresh.Click+=new RoutedEventHandler(btnrefresh_Click);
              loadUserInfo();
              LoadUserIcon(this._userId);
          }
      }


      void btnrefresh_Click(object sender, RoutedEventArgs e)
      {
          SendNotification("loadUserInfo", _userId);
      }
      /// <summary>
      /// 打开对话框
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void XBUserHeader_Click(object sender, RoutedEventArgs e)
      {
          ChatProcess2.OpenWindow(false, _userId);
      }
      /// <summary>
      /// 加载用户信息
      /// </summary>
      private void loadUserInfo()
      {
          // Shows the cached user at once if one exists; the notification below is sent even when
          // no cached user is found.
          User user = UserProxy.Instance.GetUserBy(this._userId);
          if (user != null)
          {
              SetFriendUserInfo(user);
          }
          //刷新用户本地信息
          SendNotification("loadUserInfo", this._userId);
      }
      /// <summary>
      /// 加载用户图标信息
      /// </summary>
      /// <param name="userNo">人员编号</param>
      private void LoadUserIcon(string userNo)
      {
          UserState state = UserState.Online;
          
          // Always asks for the Online-state frame at 80 px, whatever the user's actual presence.
          var frame= UserIconProxy.Instance.GetUserFrame(userNo, state, WelriLix.PlainObject.Enum.ImageSize.Size80, false);

          getUI().heardImage.Source = frame;
      }
      /// <summary>
      /// 根据用户信息来设置UserInfoViewObject
      /// </summary>
      /// <param name="fuser"></param>
      private void SetFriendUserInfo(User fuser)
      {
          try
          {
              // The copy runs first, so a department or gender from CopyBy stays unless the steps
              // below overwrite it.
              infoData.CopyBy(fuser);
              OrganizationDataProxy dataProxy = OrganizationDataProxy.Instance;
              //节点采用验证好的可行方法
              if (string.IsNullOrEmpty(fuser.MainOrgName))
              {
                  // Used only when MainOrgName is empty: the department becomes the parent name of
                  // the first organisation node found for the user.
                  var nodes = dataProxy.GetNode(fuser.UserNo);
                  if (nodes != null && nodes.Any())
                  {
                      string str = nodes.First().parent.nodeName;
                      infoData.Department = str;
                  }
              }


              if (!string.IsNullOrEmpty(fuser.Gender))
              {
                  // A trimmed "1" gives 男, and any other non-empty value gives 女.
                  this.infoData.Gender = fuser.Gender.Trim() == "1" ? "男" : "女";
              }
              // For example, Post "Engineer" and Department "R&D" give "Engineer R&D".
              infoData.SectorJobs = string.Format(@"{0} {1}", fuser.Post,infoData.Department);
              
              infoData.OfficeTelephone = fuser.OfficeTelephone;
          }
          catch (Exception exc)
          {
              // An exception is logged and swallowed, so infoData may be left partly updated.
              LogHelper.WriteLog(this.GetType(), "#setFriendUserInfo::Error#" + exc.ToString());
          }
      }

      /// <summary>
      /// For example, month 5 and day 20 give "5月20日"; a string that cannot be parsed gives an
      /// empty string.
      /// </summary>
      private string BirthConvert(string birth)
      {
          birth = birth.Trim();
          string BirthStr = string.Empty;
          try
          {
              DateTime birthdatetime = DateTime.Parse(birth);

              BirthStr = string.Format(@"{0}月{1}日", birthdatetime.Month, birthdatetime.Day);
          }
          catch (Exception ex)
          {
          }
          return BirthStr;

      }

      private int GetAge(string birth)
      {
          int Age = 0;
          try
          {
              DateTime birthdatetime = DateTime.Parse(birth);
              DateTime nowDatetime = DateTime.Now;

              // Starts one year low and adds it back once the birthday has passed this year. For
              // example, a year difference of 30 with birth month 5 day 20: on month 5 day 19 the
              // result stays 29, and on day 20 it becomes 30.
              Age = nowDatetime.Year - birthdatetime.Year - 1;
              if (nowDatetime.Month > birthdatetime.Month)
              {
                  Age = Age + 1;
              }
              else if (nowDatetime.Month == birthdatetime.Month)
              {
                  if (nowDatetime.Day >= birthdatetime.Day)
                  {
                      Age = Age + 1;
                  }

              }
              // A birth date in the future is clamped to 0, and a parse failure also gives 0.
              if (Age < 0)
              {
                  Age = 0;
              }

          }
          catch (Exception ex)
          {
              Age = 0;
          }
          return Age;

      }

      private void PageState(bool isEdit)
      {
          UserInfoForm form = getUI();
      }
    }
}
