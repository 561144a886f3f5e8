/*
 * An ASP.NET code-behind page class derived from PageBase, whose load handler runs no code of its
 * own.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data.OleDb;
using DorraTor.FrameWork.Web;


namespace DorraTor.FrameWork.Web.UserGroup
{
    public class UserPurview_SelectUser : DorraTor.FrameWork.Web.PageBase 
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
