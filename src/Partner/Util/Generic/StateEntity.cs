/*
 * Carries a record's enabled or disabled flag, an optional message about that state, and a
 * separate integer for the raw stored state value.
 */
namespace Partner.Util.Generic
{
    /// <summary>
    /// Partner.Util.Generic.StateEntity
    /// </summary>
    public class StateEntity
    {
        private int _RealState;
        private bool _State;
        private string _StateInfo;

        /// <summary>
        /// 真正的状态。有些数据库表里，保存的数据并不是真正的6个状态，而是经过计算得来的。
        /// 类似WFState，将状态转换为10以下的5个数字组成的数字
        /// </summary>
        public int RealState
        {
            // Stored as given; nothing here converts between it and State.
            get { return _RealState; }
            set { _RealState = value; }
        }

        /// <summary>
        /// 状态：true（正常）、false（禁用）
        /// </summary>
        public bool State
        {
            get { return _State; }
            set 
            {
                // Assigns only when the value differs, which ends in the same state as a plain
                // assignment.
                if (_State != value)
                {
                    _State = value;
                }
            }
        }

        /// <summary>
        /// 状态信息（如果有）
        /// </summary>
        public string StateInfo
        {
            get { return _StateInfo; }
            set 
            {
                if (_StateInfo != value)
                {
                    _StateInfo = value;
                }
            }
        }
    }
}
