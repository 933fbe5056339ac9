/*
 * Handles the card-payment gateway's callback for a game recharge order and shows its result. The
 * pass-through field p9_MP carries the pay platform, game, area and GM ids. The platform's MD5 key
 * checks the callback's hmac. The stored payment and GM pay records, found by order number, are
 * then updated or deleted by status. After a first successful callback, the area's SQL may be
 * queued when the amount or points reach the area's PointMax. GetHidden decides the hidden flag
 * saved on the GM pay record, reading its rules through GetSingleNodefordb or GetSingleNode.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.Model;
using EvreTix.BLL;
using System.Xml;
using EvreTix.Common;

public partial class User_Game_ReturnYeePayCard : System.Web.UI.Page
{
    B_PayPlat bll = new B_PayPlat();
    B_Payment pay = new B_Payment();
    M_PayPlat plat = new M_PayPlat();
    B_GM_Pay b_GM_Pay = new B_GM_Pay();
    B_Game_Area b_Game_Area = new B_Game_Area();
    M_GM_Pay m_GM_Pay = new M_GM_Pay();
    B_Game gll = new B_Game();
    protected void Page_Load(object sender, EventArgs e)
    {
        string p9_MP = com.yeepay.cmbn.FormatQueryString.GetQueryString("p9_MP");
        // The fields are joined by the literal "{payonleysplit}". For example,
        // "3{payonleysplit}7{payonleysplit}12{payonleysplit}abc" gives PlatID 3, gID 7, AreaID 12
        // and GMID "abc". Fewer than four parts throws IndexOutOfRangeException, and a non-numeric
        // first three throws FormatException.
        string[] para = p9_MP.Split(new string[] { "{payonleysplit}" }, StringSplitOptions.None);
        int PlatID = Convert.ToInt32(para[0]);
        int gID = Convert.ToInt32(para[1]);
        int AreaID = Convert.ToInt32(para[2]);
        string GMID = para[3];

        // GetHidden gets this GM id, looked up from the area, not the GMID string taken from
        // p9_MP.
        int GM = b_Game_Area.getGMIDByAreaID(AreaID);

        // The key used to verify the hmac comes from the platform record chosen by PlatID, so that
        // id must match the platform that signed the callback.
        plat = bll.GetPayPlatByid(PlatID);
        string merchantKey = plat.MD5Key;
        string order = com.yeepay.cmbn.FormatQueryString.GetQueryString("p2_Order");
        // Every returned field and the hmac are passed in; an empty ErrMsg is treated below as a
        // verified callback.
        com.yeepay.cmbn.SZXCallbackResult resultCallback = com.yeepay.cmbn.SZX.VerifyCallback(merchantKey,com.yeepay.cmbn.FormatQueryString.GetQueryString("r0_Cmd"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("r1_Code"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("p1_MerId"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("p2_Order"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("p3_Amt"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("p4_FrpId"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("p5_CardNo"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("p6_confirmAmount"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("p7_realAmount"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("p8_cardStatus"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("p9_MP"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("pb_BalanceAmt"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("pc_BalanceAct"),
                com.yeepay.cmbn.FormatQueryString.GetQueryString("hmac"));

        // Both stored records are found by the order number p2_Order.
        m_GM_Pay = b_GM_Pay.GetPayBypmn(order);

        M_Payment m_pay = pay.GetPaymentByName(order);
        string Amt = com.yeepay.cmbn.FormatQueryString.GetQueryString("p3_Amt");
        string message = "非银行卡支付不成功！";
        if (string.IsNullOrEmpty(resultCallback.ErrMsg))
        {
            if (m_pay.Status == 1)
            {
                //已支付的订单，重发的通知不再处理
                message = "非银行卡支付成功";
                // Only this in-memory status changes and nothing is saved, so the area SQL step
                // below does not run a second time.
                m_GM_Pay.Status = 0;
            }
            else if (resultCallback.R1_Code == "1")
            {
                message = "非银行卡支付成功";
                m_pay.Status = 1;
                m_pay.PlatformInfo = "易宝---支付卡即时到账";
                m_pay.SuccessTime = System.DateTime.Now;
                pay.Update(m_pay);
                m_GM_Pay.Status = 1;
                // GetHidden runs before InsertUpdate so the hidden flag is stored together with
                // the status.
                m_GM_Pay.IsHidden = GetHidden(AreaID, GM);
                b_GM_Pay.InsertUpdate(m_GM_Pay);
            }
            else
            {
                // Any other code deletes both the payment and the GM pay record, and the failure
                // text stays in message.
                Response.Write("交易失败!");
                m_GM_Pay.Status = 0;
                pay.Del(m_pay.PaymentID);
                b_GM_Pay.GetDelete(m_GM_Pay.PayID);
            }
        }
        else
        {
            // When verification fails, no stored record is changed and the failure message is
            // shown.
            m_GM_Pay.Status = 0;
        }
        // This step is reached only in the same request that first marked the order paid.
        if (m_GM_Pay.Status == 1)
        {
            B_Game_Area gameArea = new B_Game_Area();
            M_Game_Area m_Game_Area = gameArea.searchGArea(AreaID);
            int PointMax = m_Game_Area.PointMax;
            int Condition = m_Game_Area.Condition;
            // Condition picks the value compared with PointMax. Case 0 uses the callback amount
            // p3_Amt, case 1 uses the stored Points, and other values queue nothing. For example,
            // with PointMax 100 and Amt "150", case 0 inserts a GmSql row.
            switch (Condition)
            {
                //大于最大点数
                case 0:
                    if (DataConverter.CLng(Amt) >= PointMax)
                    {
                        B_GmSql b_GmSql = new B_GmSql();
                        M_GmSql m_GmSql = new M_GmSql();
                        m_GmSql.ExecuteGid = AreaID;
                        m_GmSql.ExecuteSql = m_Game_Area.Sqlstr;
                        m_GmSql.IsExecute = 0;
                        // The area's Sqlstr is stored with IsExecute 0, marking it as not yet
                        // executed.
                        b_GmSql.GetInsert(m_GmSql);
                    }
                    break;
                //大于最大点数
                case 1:
                    // The record is re-read from the store after InsertUpdate above.
                    M_GM_Pay PayOrder = b_GM_Pay.GetPayBypmn(order);
                    int Points = PayOrder.Points;
                    if (DataConverter.CLng(Points) >= PointMax)
                    {
                        B_GmSql b_GmSql = new B_GmSql();
                        M_GmSql m_GmSql = new M_GmSql();
                        m_GmSql.ExecuteGid = AreaID;
                        m_GmSql.ExecuteSql = m_Game_Area.Sqlstr;
                        m_GmSql.IsExecute = 0;
                        b_GmSql.GetInsert(m_GmSql);
                    }
                    break;
            }

        }
        LblPlat.Text = plat.PayPlatName;
        // The order and amount come from the query string, so they are HTML-encoded before
        // display.
        LblPayNum.Text = Server.HtmlEncode(order);
        LblMoney.Text = Server.HtmlEncode(Amt) + "元";
        LblStatus.Text = message;
    }

    /// <summary>
    /// Returns 1 to hide the new payment and 0 otherwise. It can return 1 only when the game's Doff
    /// column is "1" and the rules have isopen "open". The rules come from the area's Rules XML, or
    /// from GameConfig.config when that is empty.
    /// </summary>
    private int GetHidden(int areaID, int GMID)
    {
        int gID = b_Game_Area.searchGArea(areaID).gID;

        DataTable dt_G = gll.searchGame(gID);
        if (dt_G != null && dt_G.Rows.Count > 0)
        {
            if(dt_G.Rows[0]["Doff"].ToString() == "1")
            {
                string rules = b_Game_Area.searchGArea(areaID).Rules;
                string doff = "";
                string unit = "";
                string distance = "";
                string type = "";
                string degree = "";
                string money = "";
                bool isok = false;

                if (rules != "")
                {
                    string isopen = GetSingleNodefordb(rules, "isopen");
                    if (isopen == "open")
                    {
                        isok = true;
                        string ratio = GetSingleNodefordb(rules, "ratio");
                        doff = GetSingleNodefordb(rules, "doff");
                        unit = GetSingleNodefordb(rules, "unit");
                        distance = GetSingleNodefordb(rules, "distance");
                        type = GetSingleNodefordb(rules, "type");
                        degree = GetSingleNodefordb(rules, "degree");
                        money = GetSingleNodefordb(rules, "money");
                    }
                }
                else
                {
                    string isopen = GetSingleNode("isopen");
                    if (isopen == "open")
                    {
                        isok = true;
                        string ratio = GetSingleNode("ratio");
                        doff = GetSingleNode("doff");
                        unit = GetSingleNode("unit");
                        distance = GetSingleNode("distance");
                        type = GetSingleNode("type");
                        degree = GetSingleNode("degree");
                        money = GetSingleNode("money");
                    }
                }
                if (isok)
                {
                    // With no hidden payment yet, paytime stays MinValue, which makes the elapsed
                    // value very large so the check at 219 passes.
                    DateTime paytime = System.DateTime.MinValue;
                    DataTable dt = b_GM_Pay.Select_Where("ishidden=0 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "", "*", "");
                    DataTable dt1 = b_GM_Pay.Select_Where("ishidden=1 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "", "*", "");
                    if (dt1 != null)
                    {
                        // Sorting newest first makes view row 0 the most recent hidden payment.
                        dt1.DefaultView.Sort = "PayTime desc";
                        if (dt1.Rows.Count >= 1)
                        {
                            paytime = DataConverter.CDate(dt1.DefaultView[0]["PayTime"]);
                        }
                    }
                    // doff must be an integer string; empty or non-numeric throws FormatException.
                    int intdoff = int.Parse(doff);
                    long DiffValue = 0;
                    int ToDoff = -intdoff;
                    DateTime BacktrackTime = System.DateTime.MinValue;
                    // unit sets both the look-back window and the elapsed measure. An unknown unit
                    // leaves DiffValue 0, so the check fails and 0 is returned. For example, doff
                    // "3" and unit "day" with the last hidden payment 5 days ago give DiffValue 5
                    // > 3.
                    if (unit != "")
                    {
                        switch (unit)
                        {
                            case "day":
                                BacktrackTime = System.DateTime.Now.AddDays(ToDoff);
                                DiffValue = System.DateTime.Now.Subtract(paytime).Days;
                                break;
                            case "hour":
                                BacktrackTime = System.DateTime.Now.AddHours(ToDoff);
                                DiffValue = (long)System.DateTime.Now.Subtract(paytime).TotalHours;
                                break;
                            case "minute":
                                BacktrackTime = System.DateTime.Now.AddMinutes(ToDoff);
                                DiffValue = (long)System.DateTime.Now.Subtract(paytime).TotalMinutes;
                                break;
                            case "sec":
                                BacktrackTime = System.DateTime.Now.AddSeconds(ToDoff);
                                DiffValue = (long)System.DateTime.Now.Subtract(paytime).TotalSeconds;
                                break;
                        }
                    }
                    if (DiffValue > intdoff)
                    {
                        // This totals Money of the visible successful payments for this area and
                        // GM inside the look-back window.
                        DataTable dt_float = b_GM_Pay.Select_Where("PayTime < '" + System.DateTime.Now.ToString() + "' and PayTime > '" + BacktrackTime.ToString() + "' and ishidden=0 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "", "Money", "");
                        double moneyFloat = 0;
                        if (dt_float != null && dt_float.Rows.Count > 0)
                        {
                            for (int i = 0; i < dt_float.Rows.Count; i++)
                            {
                                moneyFloat += (double)dt_float.Rows[i]["Money"];
                            }
                        }
                        double doubleMoney = DataConverter.CDouble(money);
                        // The money threshold must be reached by that window total to continue.
                        if (doubleMoney <= moneyFloat)
                        {
                            DataTable dt_hidden = b_GM_Pay.Select_Where("ishidden=1 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "", "*", "");
                            double diffDoff = -DataConverter.CDouble(distance);
                            DateTime datedoff = System.DateTime.Now.AddDays(diffDoff);
                            // This counts hidden payments within the last distance days, which
                            // must stay below degree.
                            DataRow[] dr = dt_hidden.Select("PayTime<'" + System.DateTime.Now.ToString() + "' and PayTime>'" + datedoff.ToString() + "'");
                            if (dr.Length < int.Parse(degree))
                            {
                                double doubleratio;
                                if (rules != null && rules != "")
                                {
                                    // ratio is configured as a percent: "10" becomes 0.1.
                                    doubleratio = DataConverter.CDouble(GetSingleNodefordb(rules, "ratio")) / 100;
                                }
                                else
                                {
                                    doubleratio = DataConverter.CDouble(GetSingleNode("ratio")) / 100;
                                }
                                double hiddenCount = DataConverter.CDouble(b_GM_Pay.isHidden(GMID, areaID));
                                double successCount = DataConverter.CDouble(b_GM_Pay.success(GMID, areaID));
                                double FloatRatio = 0;
                                // If either count is zero, FloatRatio is 0, so any positive ratio
                                // hides. For example, 1 hidden out of 20 successful gives 0.05,
                                // and 0.05 < 0.1 returns 1.
                                if (successCount != 0 && hiddenCount != 0)
                                {
                                    FloatRatio = hiddenCount / successCount;
                                }
                                else
                                {
                                    FloatRatio = 0;
                                }
                                if (doubleratio > FloatRatio)
                                {
                                    return 1;
                                }
                            }
                        }
                    }
                }
            }
        }
        return 0;
        
    }
    /// <summary>
    /// The path is resolved relative to the current request. Returns the InnerText of the named
    /// child of the GameConfig root, or "" on an empty file or any exception, including a missing
    /// node.
    /// </summary>
    private string GetSingleNode(string Nodetree)//获取配置节点
    {
        try
        {
            string path = System.Web.HttpContext.Current.Server.MapPath("../../config/GameConfig.config");//获取文件路径
            string filecontent = FileSystemObject.ReadFile(path);
            if (filecontent != "")
            {
                //载入到XmlDocument对象 
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(filecontent);
                XmlNode xn = xmlDoc.SelectSingleNode("GameConfig");
                return xn.SelectSingleNode(Nodetree).InnerText;//输出任意节点数据内容
            }
            else
            {
                return "";
            }
        }
        catch (Exception)
        {
            return "";
        }
    }

    /// <summary>
    /// Same lookup as GetSingleNode but parses the given XML string; an empty string or any parse
    /// or lookup error returns "".
    /// </summary>
    private string GetSingleNodefordb(string XmlContent, string Nodetree)//获取配置节点
    {
        try
        {
            string filecontent = XmlContent;
            if (filecontent != "")
            {
                //载入到XmlDocument对象 
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(filecontent);
                XmlNode xn = xmlDoc.SelectSingleNode("GameConfig");
                return xn.SelectSingleNode(Nodetree).InnerText;//输出任意节点数据内容
            }
            else
            {
                return "";
            }
        }
        catch (Exception)
        {
            return "";
        }
    }

}
