/*
 * Shows the logged-in user's areas for the game given by gID in the query string, 20 rows per page
 * in a grid. Bind pages the table and builds first, previous, next and last links that carry gID.
 * A page dropdown redirects back to this page with the chosen page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.BLL;
using EvreTix.Model;

public partial class manage_Select_AreaList : System.Web.UI.Page
{
    B_Game_Area b_Game_Area = new B_Game_Area();
    B_Game b_Game = new B_Game();
    B_User b_User = new B_User();
    M_UserInfo mu = new M_UserInfo();
    public string gameName;
    public int gID; public int GMID;
    protected void Page_Load(object sender, EventArgs e)
    {
       // The login check runs before the user's id is read for the area query.
       b_User.CheckIsLogin();
       mu = b_User.GetLogin();
       gID = Convert.ToInt32(Request.QueryString["gID"]);
       // The grid is bound only on a first load; a postback from the dropdown is answered by a
       // redirect that loads the page again.
       if (!IsPostBack)
       {

           GMID = mu.UserID;
           DataTable dd = b_Game_Area.searchAreaByUser(GMID, gID);
           if (dd != null && dd.Rows.Count > 0)
           {
               Bind(dd);
           }
           gameName = b_Game.getGameNameBygID(gID);
           if (Request.QueryString["Currentpage"] != null)
           {
               DropDownList1.SelectedValue = Request.QueryString["Currentpage"];
           }

       }

    }
    private void Bind(DataTable dd)
    {
        int CurrentPage;
        // A posted dropdown value wins over the query string; a missing or zero page falls back to
        // 1.
        if (Request.Form["DropDownList1"] != null)
        {
            CurrentPage = Convert.ToInt32(Request.Form["DropDownList1"]);
        }
        else
        {
            CurrentPage = Convert.ToInt32(Request.QueryString["CurrentPage"]);
        }
        if (CurrentPage <= 0)
        {
            CurrentPage = 1;
        }

        PagedDataSource pds = new PagedDataSource();
        pds.DataSource = dd.DefaultView;
        pds.AllowPaging = true;
        pds.PageSize = 20;  //20条记录根据情况设置（每页显示的记录条数）    
        // The pager index is zero-based, so page 1 is index 0.
        pds.CurrentPageIndex = CurrentPage - 1;   //CurrentPage为当前页数，因为CurrentPageIndex指当前索引值可见索引值是当前页数减1.所以pds.CurrentPageIndex=CurPageIndex-1。 

        gvCard.DataSource = pds;
        gvCard.DataBind();
        Allnum.Text = dd.DefaultView.Count.ToString();//总记录数
        int PageCount = pds.PageCount;
        int PrevPage = CurrentPage - 1;
        int NextPage = CurrentPage + 1;

        // Downpage holds the next link and Nextpage the previous one. For example, 45 rows give
        // PageCount 3, and on page 3 the next link points to 3 and is disabled.
        if (PageCount <= CurrentPage)
        {
            NextPage = PageCount;
            Downpage.Enabled = false;
        }
        else
        {
            Downpage.Enabled = true;
        }
        if (PrevPage <= 0)
        {
            PrevPage = 0;
            Nextpage.Enabled = false;
        }
        else
        {
            Nextpage.Enabled = true;
        }

        Toppage.Text = "<a href=?Currentpage=1&gID=" + gID + ">" + "首页" + "</a>";
        Nextpage.Text = "<a href=?Currentpage=" + PrevPage.ToString() + "&gID=" + gID + ">" + "上一页" + "</a>";
        Downpage.Text = "<a href=?Currentpage=" + NextPage.ToString() + "&gID=" + gID + ">" + "下一页" + "</a>";
        Endpage.Text = "<a href=?Currentpage=" + PageCount.ToString() + "&gID=" + gID + ">" + "尾页" + "</a>";
        Nowpage.Text = CurrentPage.ToString();
        PageSize.Text = PageCount.ToString();
        pagess.Text = pds.PageSize.ToString();

        if (!this.Page.IsPostBack)
        {
            // One dropdown item per page; for example, PageCount 3 adds "1", "2" and "3".
            for (int i = 1; i <= PageCount; i++)
            {
                DropDownList1.Items.Add(i.ToString());
            }
        }

    }
    public string getsiteurl()
    {
        return "http://" + Request.Url.Host;
    }

    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The redirect keeps gID so the same game's areas load at the chosen page.
        Response.Redirect("AreaList.aspx?Currentpage=" + DropDownList1.SelectedValue + "&gID=" + gID);
    }
}
