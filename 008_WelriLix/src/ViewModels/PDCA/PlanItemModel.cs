/*
 * Plan list item that extends PDCAPlanItem with a reference to its PDCAPlanItemViewModel; the
 * setter raises no change notification.
 */
using WelriLix.PlainObject.MvcModel.PDCA.Models;

namespace WelriLix.ViewModels.PDCA
{
    /// <summary>
    /// 功能：PDCA计划列表
    /// </summary>//计划单项容器
    public class PlanItemModel : PDCAPlanItem
    {
        private PDCAPlanItemViewModel itemVModel;
        public PDCAPlanItemViewModel ItemVModel
        {
            get { return itemVModel; }
            set
            {
                itemVModel = value;
            }
        }
    }
}
