namespace DorraTor.FrameWork.Web.Agent {
    public partial class ChangeAgent : DorraTor.FrameWork.Web.PageBase, System.Web.SessionState.IRequiresSessionState {
        
        protected System.Web.UI.HtmlControls.HtmlGenericControl agentList;
        
        protected System.Web.UI.HtmlControls.HtmlInputButton btnConfirm;
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected System.Web.HttpApplication ApplicationInstance {
            get {
                return this.Context.ApplicationInstance;
            }
        }
    }
}
