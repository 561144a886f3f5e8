/*
 * Builds, on page load, a clickable list of system roots read from configuration and puts it into
 * the SystemRoots element, but only when the request has a non-empty obj query value. Each list
 * item calls the client-side selectSystem function with that root's key.
 */
namespace DorraTor.FrameWork.Web.SystemMenu {
    
    
    public class SystemRoot : PageBase, System.Web.SessionState.IRequiresSessionState {
        
        protected System.Web.UI.HtmlControls.HtmlGenericControl SystemRoots;
        
        protected string parentObjName;
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::System.Web.HttpApplication ApplicationInstance {
            get {
                return this.Context.ApplicationInstance;
            }
        }
        
        /// <summary>
        /// When obj is missing or empty, SystemRoots keeps whatever content it already had.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {
            this.parentObjName = base.PTNRequest.GetQueryString("obj");
            if ((string.IsNullOrEmpty(this.parentObjName) == false)) {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                System.Collections.Generic.Dictionary<string, DorraTor.WebAdmin.Entity.EnSystemRoot> dictionaryObj = DorraTor.WebAdmin.SystemRootConfig.GetXmlDict();
                // A null or empty dictionary produces no ol element at all, so SystemRoots is
                // cleared to an empty string.
                if (((dictionaryObj != null) 
                            && (dictionaryObj.Count > 0))) {
                    sb.Append("<ol>");
                    foreach (System.Collections.Generic.KeyValuePair<string, DorraTor.WebAdmin.Entity.EnSystemRoot> enObj in dictionaryObj) {
                        // Uses the entry's own Key property, not the dictionary key. For example,
                        // a root with Key A and Name Main gives li onclick="selectSystem('A')"
                        // with text Main.
                        sb.Append(string.Concat(string.Concat(string.Concat(string.Concat("<li onclick=\"selectSystem(\'", enObj.Value.Key), "\')\">"), enObj.Value.Name), "</li>"));
                    }
                    sb.Append("</ol>");
                }
                this.SystemRoots.InnerHtml = sb.ToString();
                sb = null;
                dictionaryObj = null;
            }
        }
    }
}
