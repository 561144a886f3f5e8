/*
 * Holds a person ID, a role ID and two flags as plain settable properties, with no validation or
 * behavior.
 */
namespace DorraTor.FrameWork.Utility
{
    public class BizPerson
    {
        public string PersonsID
        {
            get;
            set;
        }
        public string RolesID
        {
            get;
            set;
        }
        public bool BTip
        {
            get;
            set;
        }
        public bool BEnabled { get; set; }
    }
}
