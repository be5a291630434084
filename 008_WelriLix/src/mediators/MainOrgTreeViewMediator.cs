/*
 * Fills and updates the organization tree view from the organization data proxy. _orgDataInitOk
 * clears the tree and binds it. _orgDataUpdateOk reapplies status, online counts, the binding and
 * sorting. Status and header notifications update only the nodes returned for one user number. The
 * proxies are fetched during _orgDataInitOk, so that notification must arrive before an update or
 * header change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using WelriLix.mediators;
using WelriLix.core;
using WelriLix.Common;
using WelriLix.Common.Receive;

namespace WelriLix.mediators
{
    public class MainOrgTreeViewMediator : MediatorBase
    {
        private proxys.OrganizationDataProxy _orgdatasPx;
        private proxys.UserStatusProxy _userStatusPx;

        public MainOrgTreeViewMediator(TreeView ui):base ("MainOrgTreeViewMediator", ui)
        {
           
        }

        public TreeView treeView
        {
            // Returns null if the base view is not a TreeView.
            get { return _viewUI as TreeView; }
        }

        protected override void InitUI()
        {
            base.InitUI();
        }

        public override List<string> LstNotification()
        {
            return new List<string>()
            {   "_orgDataInitOk","_userStatusChange", "UserHeaderChanged", "_orgDataUpdateOk"
            };
        }

        public override void RefreshUI(INotification action)
        {
            switch (action.GetNotificationType().ToString())
            {
                case "_orgDataInitOk":
                    loadTree();
                    break;
                case "_userStatusChange":
                    var data = action.GetBody() as State;
                    if (data == null) return;
                    UserStatusChange(data);
                    break;
                case "UserHeaderChanged":
                    UserHeaderChange(action.GetBody().ToString());
                    break;
                case "_orgDataUpdateOk":
                    UpdateTree();
                    break;
                default:
                    break;
            }
        }


        private void UserHeaderChange(string userNo)
        {
            // Every node GetNode returns for this user redraws its header image.
            var values = _orgdatasPx.GetNode(userNo);
            foreach (var item in values)
            {
                item.UpdateHeader();
            }
        }

        /// <summary>
        /// Copies the new presence onto each node for the user, then lets the proxy recount online
        /// users for just those nodes. Exceptions are swallowed, so a failed update leaves the tree
        /// as it was.
        /// </summary>
        private void UserStatusChange(State st)
        {
            try
            {
                if (_orgdatasPx == null)
                    return;

                var lst = _orgdatasPx.GetNode(st.UserNo);
                foreach (var item in lst)
                {
                    item.IsPhone = st.IsPhone;
                    item.Status = st.UserState;
                }

                _orgdatasPx.UpdateOnlineUserCount(lst);
            }
            catch (Exception)
            {
                
            }
        }

        private void loadTree()
        {
            _orgdatasPx = proxys.OrganizationDataProxy.Instance;
            _userStatusPx = proxys.UserStatusProxy.Instance;
            // Items must be empty before ItemsSource is set, or WPF throws.
            treeView.Items.Clear();
            UpdateTree();
        }

        private void UpdateTree()
        {
            // Copies the stored presence onto each user node; nodes with no stored status keep
            // their current values.
            var it = _orgdatasPx.GetDictinaryTree();
            foreach (var item in it)
            {
                if (item.Value.isUserNode)
                {
                    var st = _userStatusPx.GetUserStatus(item.Value.id);
                    if (st != null)
                    {
                        item.Value.IsPhone = st.IsPhone;
                        item.Value.Status = st.UserState;
                    }
                }
            }
            // Online counts are recomputed after all statuses are applied, then the tree is bound
            // and sorted in place.
            _orgdatasPx.UpdateOnlineUserCount();
            treeView.ItemsSource = _orgdatasPx.OrganizationTree;
            _orgdatasPx.OrganizationTree.Sort();
        }
    }
}
