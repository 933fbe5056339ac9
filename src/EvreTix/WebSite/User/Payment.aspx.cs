/*
 * Lists the logged-in user's paid, non-hidden game recharge records and lets the user filter them
 * by area, game account, payment platform and date range. Page_Load checks the login, fills the
 * area and platform lists with an extra "0" item for all, and binds the unfiltered list on first
 * load. search_Click builds a WHERE clause from the filters and rebinds the results. Bind pages
 * the table twenty rows per page, taking the page number from the posted page list or the query
 * string, and builds the page links. GetResult and GetCardNum turn record fields into display
 * text.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvreTix.BLL;
using EvreTix.Model;
using EvreTix.Common;


namespace EvreTix.WebSite.User
{
    public partial class Payment : System.Web.UI.Page
    {
        EvreTix.BLL.B_GM_Pay bll = new EvreTix.BLL.B_GM_Pay();
        public string areaName = "";
        /// <summary>
        /// Holds the logged-in user; its UserID is used as GMID to scope every query on this page
        /// to that user's records.
        /// </summary>
        M_UserInfo mu = new M_UserInfo();
        #region 加载

        protected void Page_Load(object sender, EventArgs e)
        {
            B_User buser = new B_User();//检查权限
            buser.CheckIsLogin();
            mu = buser.GetLogin();
            if (!this.IsPostBack)
            {
                EvreTix.BLL.B_Game_Area b_gArea = new EvreTix.BLL.B_Game_Area();
                // IsHidden=0 keeps out recharges that the return page's hiding rules flagged, so
                // the user sees only visible paid records.
                System.Data.DataTable dt = bll.SelectOrder(" where GMID=" + mu.UserID + " and Status=1 and IsHidden=0");
                int groupID = buser.GetUserByUserID(mu.UserID).GroupID;
                EvreTix.BLL.B_PayPlat b_plat = new EvreTix.BLL.B_PayPlat();
                payPlat.DataSource = b_plat.GetPayPlatByGroup(groupID);
                payPlat.DataBind();
                // The "all" item is added after DataBind, so it sits at the end of the list, and
                // its value "0" means no platform filter.
                payPlat.Items.Add(new ListItem("所有支付方式", "0", true));
                payPlat.SelectedValue = "0";
                System.Data.DataTable ds = b_gArea.searchAreaByGMID(mu.UserID);
                if (ds != null && ds.Rows.Count > 0)
                {
                    Area.DataSource = ds;
                    Area.DataBind();
                    Area.Items.Add(new ListItem("所有分区", "0", true));
                    Area.SelectedValue = "0";
                }
                if (dt != null)
                {
                    Bind(dt);
                }
                // Keeps the page selector on the page number passed in the link or redirect URL.
                if (Request.QueryString["Currentpage"] != null)
                {
                    DropDownList1.SelectedValue = Request.QueryString["Currentpage"];
                }
            }
        }
        #endregion
        protected void search_Click(object sender, EventArgs e)
        {
            string strWhere = " where GMID=" + mu.UserID + " and Status=1 and IsHidden=0";
            int areaID;
            // A value of "0" or one that does not parse as an integer adds no area filter.
            if (Area.SelectedValue != null && Area.SelectedValue != "0" && int.TryParse(Area.SelectedValue, out areaID))
            {
                strWhere += " and AreaID=" + areaID;
            }

            if (GameNum.Text.Trim() != "")
            {
                // Single quotes are doubled so the account text stays inside the SQL string
                // literal.
                strWhere += " and GameUser='" + GameNum.Text.Trim().Replace("'", "''") + "'";
            }

            int payPlatID;
            if (payPlat.SelectedValue != null && payPlat.SelectedValue != "0" && int.TryParse(payPlat.SelectedValue, out payPlatID))
            {
                strWhere += " and PayPlatID=" + payPlatID;
            }

            DateTime date;
            // If either date fails to parse, an alert is written and the search runs with no date
            // filter at all.
            if ((startDate.Text.Trim() != "" && !DateTime.TryParse(startDate.Text, out date)) || (endDate.Text.Trim() != "" && !DateTime.TryParse(endDate.Text, out date)))
            {
                Response.Write("<script>alert('时间格式不正确,请重新输入时间！');</script>");
            }
            else if (startDate.Text.Trim() != "" && endDate.Text.Trim() != "")//判断开始时间和结束时间的大小
            {
                if (Convert.ToDateTime(startDate.Text) <= Convert.ToDateTime(endDate.Text))
                {
                    // Both ends are inclusive. A start date later than the end date also falls
                    // back to no date filter after the alert.
                    strWhere = strWhere + " and PayTime >='" + Convert.ToDateTime(startDate.Text) + "'" + " and " + "PayTime<='" + Convert.ToDateTime(endDate.Text) + "'";
                }
                else
                {
                    Response.Write("<script>alert('开始时间大于结束时间,请重新输入时间！');</script>");
                }
            }
            else if (startDate.Text.Trim() != "" && endDate.Text.Trim() == "")
            {
                strWhere = strWhere + " and PayTime >='" + Convert.ToDateTime(startDate.Text) + "'";
            }
            else if (startDate.Text.Trim() == "" && endDate.Text.Trim() != "")
            {
                strWhere = strWhere + " and PayTime<='" + Convert.ToDateTime(endDate.Text) + "'";
            }

            System.Data.DataTable dt = bll.SelectOrder(strWhere);
            if (dt != null)
            {
                Bind(dt);
            }
        }

        #region 绑定
        private void Bind(DataTable dd)
        {
            int cur;//当前页
            // A posted page-list value takes priority over the query string; a missing value
            // converts to 0 and is then treated as page 1.
            if (Request.Form["DropDownList1"] != null)
            {
                cur = Convert.ToInt32(Request.Form["DropDownList1"]);
            }
            else
            {
                //得到当前页
                cur = Convert.ToInt32(Request.QueryString["CurrentPage"]);
            }

            if (cur <= 0) //如果小于等于0，则等于1
            {
                cur = 1;
            }

            #region 分页绑定数据
            PagedDataSource objPage = new PagedDataSource();
            objPage.DataSource = dd.DefaultView;
            objPage.AllowPaging = true; //是否允许分页

            #region 设置当前页的关键

            objPage.PageSize = 20; //一页显示多少条
            // The page number shown to the user starts at 1, while PagedDataSource counts pages
            // from 0.
            objPage.CurrentPageIndex = cur - 1; //当前页，从0开始

            #endregion

            gvCard.DataSource = objPage;
            gvCard.DataBind();
            Allnum.Text = dd.DefaultView.Count.ToString();
            #endregion

            int Total = objPage.PageCount; //得到总页数

            #region 各链接按钮的可用情况
            int prev = cur - 1;
            int next = cur + 1;
            // Example: with 5 pages on page 5, prev is 4, next stays 5 and the next link is
            // disabled.
            if (Total <= cur)
            {
                next = Total;
                Downpage.Enabled = false;
            }
            else
            {
                Downpage.Enabled = true;
            }

            // prev is clamped to 0, which Bind maps back to page 1, and the previous-page link is
            // disabled on the first page.
            if (prev <= 0)
            {
                prev = 0;
                
                Nextpage.Enabled = false;
            }
            else
            {
                Nextpage.Enabled = true;
            }
            #endregion
            Toppage.Text = "<a href=?Currentpage=0>首页</a>";
            // Nextpage holds the previous-page link and Downpage the next-page link.
            Nextpage.Text = "<a href=?Currentpage=" + prev + ">上一页</a>";
            Downpage.Text = "<a href=?Currentpage=" + next + ">下一页</a>";
            Endpage.Text = "<a href=?Currentpage=" + Total + ">尾页</a>";
            Nowpage.Text = cur.ToString();
            PageSize.Text = Total.ToString();
            pagess.Text = objPage.PageSize.ToString();
            //绑定页码，搜索后按结果重建
            DropDownList1.Items.Clear();
            for (int a = 1; a <= Total; a++)
            {
                ListItem item = new ListItem(a.ToString());
                item.Selected = a == cur;
                DropDownList1.Items.Add(item);
            }
        }
        #endregion


        #region 方法
        /// <summary>
        /// 0为失败，1为成功
        /// </summary>
        /// <param name="Status"></param>
        /// <param name="IsSend"></param>
        /// <param name="IsChange"></param>
        /// <returns></returns>
        public string GetResult(string Status, string IsSend, string IsChange)
        {
            string result = "";
            if (Status == "0")
            {
                if (IsSend == "0")
                {
                    if (IsChange == "0")
                    {
                        result = "失败|未发送|未改库";
                    }
                }
                else if (IsSend == "1")
                {
                    if (IsChange == "0")
                    {
                        result = "失败|已发送|未改库";
                    }
                    else if (IsChange == "1")
                    {
                        result = "失败|已发送|已改库";
                    }
                    else if (IsChange == "2")
                    {
                        result = "失败|已发送|改库失败";
                    }
                }
                else if (IsSend == "2")
                {
                    if (IsChange == "0")
                    {
                        result = "失败|发送失败|未改库";
                    }
                    else if (IsChange == "1")
                    {
                        result = "失败|发送失败|已改库";
                    }
                    else if (IsChange == "2")
                    {
                        result = "失败|发送失败|改库失败";
                    }
                }
            }
            else if (Status == "1")
            {
                if (IsSend == "0")
                {
                    if (IsChange == "0")
                    {
                        result = "成功|未发送|未改库";
                    }
                }
                else if (IsSend == "1")
                {
                    if (IsChange == "0")
                    {
                        result = "成功|已发送|未改库";
                    }
                    else if (IsChange == "1")
                    {
                        result = "成功|已发送|已改库";
                    }
                    else if (IsChange == "2")
                    {
                        result = "成功|已发送|改库失败";
                    }
                }
                else if (IsSend == "2")
                {
                    if (IsChange == "0")
                    {
                        result = "成功|发送失败|未改库";
                    }
                    else if (IsChange == "1")
                    {
                        result = "成功|发送失败|已改库";
                    }
                    else if (IsChange == "2")
                    {
                        result = "成功|发送失败|改库失败";
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 得到卡号
        /// </summary>
        /// <param name="cardNum"></param>
        /// <returns></returns>
        public string GetCardNum(string cardNum)
        {
            string str = "";
            // A single-space card number is shown as online banking. Otherwise each
            // comma-separated card number goes on its own line in the HTML.
            if (cardNum == " ")
            {
                str = "网银支付";
            }
            else
            {
                str = cardNum.Replace(",", "</br>");
            }
            return str;
        }
               
        #endregion

        protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The redirect is a GET, so Bind reads the chosen page from the query string instead
            // of the form.
            Response.Redirect("Payment.aspx?Currentpage=" + DropDownList1.SelectedValue);
        }

    }
}
