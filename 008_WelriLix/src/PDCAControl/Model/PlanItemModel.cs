/*
 * Plan item model that extends PDCAPlanItem and holds a settable reference to its
 * PDCAPlanItemViewModel, with no logic of its own.
 */
using WelriLix.PlainObject.MvcModel.PDCA.Models;
using WelriLix.ViewModels.PDCA;

namespace WelriLix.PDCAControl.Model
{
    public class PlanItemModel: PDCAPlanItem
    {

        private PDCAPlanItemViewModel itemVModel;

        public PDCAPlanItemViewModel ItemVModel
        {
            get { return itemVModel; }
            set { itemVModel = value; }
        }
        
    }
}
