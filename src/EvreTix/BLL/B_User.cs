/*
 * Handles the signed-in user for pages. The forms ticket name holds the UserID, CheckIsLogin sends
 * anonymous requests to the login page with the current URL as ReturnUrl, and user rows load from
 * UserInfo by id or by name and password.
 */
using System.Web;
using System.Web.Security;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_User
    {
        /// <summary>
        /// 未登录时转到登录页
        /// </summary>
        public void CheckIsLogin()
        {
            if (!HttpContext.Current.Request.IsAuthenticated)
            {
                HttpContext.Current.Response.Redirect(FormsAuthentication.LoginUrl + "?ReturnUrl=" + HttpUtility.UrlEncode(HttpContext.Current.Request.RawUrl));
            }
        }

        /// <summary>
        /// 当前登录用户（票据名为 UserID）
        /// </summary>
        public M_UserInfo GetLogin()
        {
            // A missing or non-numeric ticket name converts to 0. That id finds no row, so the
            // result is the empty model with UserID 0.
            return GetUserByUserID(DataConverter.CLng(HttpContext.Current.User.Identity.Name));
        }

        public M_UserInfo GetUserByUserID(int UserID)
        {
            return SqlHelper.ExecuteModel<M_UserInfo>("SELECT * FROM UserInfo WHERE UserID=@UserID", new { UserID });
        }

        /// <summary>
        /// 用户名和密码相符时返回用户，否则返回 null
        /// </summary>
        public M_UserInfo GetUserByLogin(string UserName, string UserPwd)
        {
            // The password is hashed with MySQL's MD5 inside the query. ExecuteModel returns an
            // empty model rather than null, which is why the next line checks UserID.
            M_UserInfo mu = SqlHelper.ExecuteModel<M_UserInfo>("SELECT * FROM UserInfo WHERE UserName=@UserName AND UserPwd=MD5(@UserPwd)", new { UserName, UserPwd });
            return mu.UserID > 0 ? mu : null;
        }
    }
}
