/*
 * Checks the posted name and password and, on success, issues the forms cookie with the UserID as
 * its name.
 */
using System;
using System.Web.Security;
using EvreTix.BLL;
using EvreTix.Model;

public partial class User_Login : System.Web.UI.Page
{
    protected void BtnLogin_Click(object sender, EventArgs e)
    {
        M_UserInfo mu = new B_User().GetUserByLogin(TxtUserName.Text.Trim(), TxtPassword.Text);
        if (mu == null)
        {
            LblMessage.Text = "用户名或密码错误";
            return;
        }
        // Response.Redirect ends the request, so RedirectFromLoginPage below runs only when a
        // ReturnUrl was given.
        if (Request.QueryString["ReturnUrl"] == null)
        {
            // Mono's RedirectFromLoginPage sends a login without ReturnUrl to index.aspx, not to defaultUrl
            FormsAuthentication.SetAuthCookie(mu.UserID.ToString(), false);
            Response.Redirect(FormsAuthentication.DefaultUrl);
        }
        FormsAuthentication.RedirectFromLoginPage(mu.UserID.ToString(), false);
    }
}
