/*
 * Holds a named custom status with an optional base status name and value. A status created as
 * default keeps its name fixed.
 */
using WelriLix.Common.Common;

namespace WelriLix.proxys.vos
{
    public class CustomStatusVO
    {

        #region 字段
        private string _statusName;
        private bool _isDefault;
        private string _baseStatus;
        #endregion

        public string Name
        {
            
            get 
            {
                return _statusName;
               
            }
            set
            {
                // isDefault has no setter and is fixed by the two-argument constructor, so a
                // default status silently ignores renames. The one-argument constructor leaves it
                // false.
                if (isDefault)
                {
                    return;
                }
                _statusName = value;
            }
        }

        public bool isDefault
        {
            get
            {
                return _isDefault;
            }
        }

        public string baseStatusName
        {
            get
            {
                return _baseStatus;
            }
            set
            {
                _baseStatus = value;
            }
        }

        public string value { get; set; }

        public CustomStatusVO(string name)
        {
            _statusName = name;
        }
        public CustomStatusVO(string name, bool isdefault)
        {
            _statusName = name;
            _isDefault = isdefault;
        }


    }
}
