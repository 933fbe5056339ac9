/*
 * Handles a payment platform's return request for a game recharge and shows the outcome on the
 * page. The "mark" parameter carries the platform, area and amount. An MD5 signature rebuilt from
 * the request fields and the platform's key must match "sign" before any record is touched. A
 * first valid success notice marks the payment and the game pay record as paid, and GetHidden sets
 * the record's hidden flag from the anti-farming rules. A failed state deletes both records. Only
 * when the pay record ends with status 1 is the area's activation SQL queued, depending on the
 * area's condition.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvreTix.Common;
using EvreTix.BLL;
using System.Security.Cryptography;
using System.Text;
using EvreTix.Model;
using System.IO;
using System.Net;
using System.Xml;
using System.Web.Mail;

public partial class User_Game_ReturnWy : System.Web.UI.Page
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
        M_Payment mp = new M_Payment();
        string MD5Key = "";
        string customerid = "";
        string sd51no = "";
        string sdcustomno = "";
        string mark = "";
        string state = "";
        string ordermoney = ""; //订单金额
        string signMsg = "";
        string mdsign = "";  //产生的MD5
        string message = "";
        mark = Request["mark"];
        // The mark value holds four fields joined by this separator, in order: platform id, GM id,
        // area id and amount; fewer than four parts makes the indexing below throw.
        string[] para = mark.Split(new string[] { "{payonleysplit}" }, StringSplitOptions.None);
        int PlatFormID = Convert.ToInt32(para[0]);
        int GMID = Convert.ToInt32(para[1]);
        int AreaID = Convert.ToInt32(para[2]);
        string RealMoney = para[3];
        // The GM id passed to GetHidden comes from the area's own owner, not from the GM field
        // inside mark.
        int GM = b_Game_Area.getGMIDByAreaID(AreaID);

        plat = bll.GetPayPlatByid(PlatFormID);
        state = Request["state"];
        customerid = Request["customerid"];
        sd51no = Request["sd51no"];
        sdcustomno = Request["sdcustomno"];
        ordermoney = Request["ordermoney"]; //订单金额
        signMsg = Request["sign"];
        MD5Key = plat.MD5Key;

        //将取回来的结果MD5生成然后和返回来的进行对比
        string stringtomd5 = "customerid=" + customerid + "&" + "sd51no=" + sd51no + "&" + "sdcustomno=" + sdcustomno + "&" + "mark=" + mark + "&" + "key=" + MD5Key;
        mdsign = GetMD5(stringtomd5);

        m_GM_Pay = b_GM_Pay.GetPayBypmn(sdcustomno);
        // Status is reset in memory so that the activation block below runs only when this request
        // is the one that flips the order to paid.
        m_GM_Pay.Status = 0;
        mp = pay.GetPaymentByName(sdcustomno);
        if (signMsg.Equals(mdsign))
        {
            // A repeat notice for a payment already at status 1 only shows success. It does not
            // update records again, and because Status stayed 0 it does not queue the activation
            // SQL a second time.
            if (mp.Status == 1)
            {
                //已支付的订单，重发的通知不再处理
                message = "支付成功";
                // From here on the displayed amount and the condition-0 check use the notified
                // ordermoney rather than the amount packed into mark.
                RealMoney = ordermoney;
            }
            else if (state.Equals("1"))
            {
                message = "支付成功";
                RealMoney = ordermoney;
                //修改数据
                mp.Status = 1;
                mp.PlatformInfo = "51支付卡即时到账";
                mp.SuccessTime = System.DateTime.Now;
                pay.Update(mp);

                m_GM_Pay.Status = 1;
                // IsHidden is 1 only when GetHidden's anti-farming rules decide this recharge
                // should be hidden, otherwise 0.
                m_GM_Pay.IsHidden = GetHidden(AreaID, GM);
                b_GM_Pay.InsertUpdate(m_GM_Pay);
            }
            else
            {
                message = "支付失败";
                RealMoney = ordermoney;
                // A valid signature with a non-success state removes both the payment and the game
                // pay record for this order.
                pay.Del(mp.PaymentID);
                b_GM_Pay.GetDelete(m_GM_Pay.PayID);
            }
        }
        else
        {
            message = "支付失败";
            RealMoney = ordermoney;
        }

        if (m_GM_Pay.Status == 1)
        {
            //激活sql语句
            EvreTix.BLL.B_Game_Area b_gArea = new EvreTix.BLL.B_Game_Area();
            EvreTix.Model.M_Game_Area model = b_gArea.searchGArea(AreaID);
            int amout = model.PointMax;
            int condition = model.Condition;
            switch (condition)
            {
                // Condition 0 compares the paid amount with PointMax. For example, with PointMax
                // 100 and ordermoney "150", CLng gives 150 >= 100, so the area's SQL is queued.
                case 0:
                    if (EvreTix.Common.DataConverter.CLng(RealMoney) >= amout)
                    {
                        EvreTix.BLL.B_GmSql bll = new EvreTix.BLL.B_GmSql();
                        EvreTix.Model.M_GmSql mms = new EvreTix.Model.M_GmSql();
                        mms.ExecuteGid = AreaID;
                        // IsExecute 0 leaves the stored SQL pending; this page only inserts it and
                        // does not run it.
                        mms.ExecuteSql = model.Sqlstr;
                        mms.IsExecute = 0;
                        bll.GetInsert(mms);
                    }
                    break;
                case 1:
                    // Condition 1 re-reads the pay record by order number and compares its Points,
                    // not the money, against PointMax.
                    EvreTix.Model.M_GM_Pay GM_Pay = b_GM_Pay.GetPayBypmn(sdcustomno);
                    int point = GM_Pay.Points;
                    if (EvreTix.Common.DataConverter.CLng(point) >= amout)
                    {
                        EvreTix.BLL.B_GmSql bll = new EvreTix.BLL.B_GmSql();
                        EvreTix.Model.M_GmSql mms = new EvreTix.Model.M_GmSql();
                        mms.ExecuteGid = AreaID;
                        mms.ExecuteSql = model.Sqlstr;
                        mms.IsExecute = 0;
                        bll.GetInsert(mms);
                    }
                    break;
                default:
                    break;
            }
        }
        LblPlat.Text = plat.PayPlatName;
        LblPayNum.Text = Server.HtmlEncode(sdcustomno);
        LblMoney.Text = Server.HtmlEncode(RealMoney) + "元";
        LblStatus.Text = message;
    }

    #region AreaSet部分

    /// <summary> 
    /// 按刷钱防止规则判断本次充值是否隐藏,隐藏返回1
    /// </summary>
    /// <param name="areaID"></param>
    /// <param name="GMID"></param>
    /// <returns></returns>
    private int GetHidden(int areaID, int GMID)
    {
        int gID = b_Game_Area.searchGArea(areaID).gID;
        System.Data.DataTable dt = gll.searchGame(gID);

        // The rules apply only when the game's Doff column is "1"; otherwise the recharge is never
        // hidden.
        if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["Doff"].ToString() == "1")
        {
            //得到当前区域XML内容
            string XmlContent = b_Game_Area.searchGArea(areaID).Rules;
            string ratio = ""; //设定的比率
            string ruleDoff = ""; //设定的刷钱时间数字
            string unit = ""; //设定的刷钱时间单位
            string distance = ""; //设定的间隔时间
            string type = ""; //按时间 按IP
            string degree = ""; //刷钱次数
            string range = ""; //刷钱金额范围
            bool isopen = false;

            //有部分区域规则，如果没有使用全部区域规则
            if (XmlContent != "")
            {
                string _isopen = GetSingleNodefordb(XmlContent, "isopen");
                if (_isopen == "open")
                {
                    isopen = true;
                    ratio = GetSingleNodefordb(XmlContent, "ratio");
                    ruleDoff = GetSingleNodefordb(XmlContent, "doff");
                    unit = GetSingleNodefordb(XmlContent, "unit");
                    distance = GetSingleNodefordb(XmlContent, "distance");
                    type = GetSingleNodefordb(XmlContent, "type");
                    degree = GetSingleNodefordb(XmlContent, "degree");
                    range = GetSingleNodefordb(XmlContent, "money");
                }

            }
            else
            {
                string _isopen = GetSingleNode("isopen");
                if (_isopen == "open")
                {
                    isopen = true;
                    ratio = GetSingleNode("ratio");
                    ruleDoff = GetSingleNode("doff");
                    unit = GetSingleNode("unit");
                    distance = GetSingleNode("distance");
                    type = GetSingleNode("type");
                    degree = GetSingleNode("degree");
                    range = GetSingleNode("money");
                }
            }

            if (isopen)
            {
                //加入刷钱防止
                b_GM_Pay.Select_Where("ishidden=0 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "" , "*", "");
                DateTime mintime = DateTime.MinValue;
                // Finds the newest hidden paid record for this area and GM. If there is none,
                // mintime stays DateTime.MinValue, so the elapsed time below is very large and the
                // first check passes.
                DataTable showdt = b_GM_Pay.Select_Where("ishidden=1 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "","*","");
                if (showdt != null)
                {
                    showdt.DefaultView.Sort="PayTime desc";
                    if (showdt.Rows.Count >= 1)
                    {
                         mintime = DataConverter.CDate( showdt.DefaultView[0]["PayTime"]);
                    }
                }

                // doff must be an integer string when the rules are open, because int.Parse throws
                // on an empty or non-numeric value.
                int Timevalue = int.Parse(ruleDoff);
                long currValue = 0;//时间
                double ToDoff = 0 - Timevalue;
                DateTime dtofftime = DateTime.MinValue;
                // unit chooses both the look-back window (now minus doff units) and the elapsed
                // time since the last hidden record. With an unrecognised unit, currValue stays 0
                // and the next check fails for any non-negative doff.
                if (unit != "")
                {
                    switch (unit)
                    {
                        case "day":
                            dtofftime = System.DateTime.Now.AddDays(ToDoff);
                            currValue = (System.DateTime.Now.Subtract(mintime)).Days;
                            break;
                        case "hour":
                            dtofftime = System.DateTime.Now.AddHours(ToDoff);
                            currValue = (long)(System.DateTime.Now.Subtract(mintime)).TotalHours;
                         
                            break;
                        case "minute":
                            dtofftime = System.DateTime.Now.AddMinutes(ToDoff);
                            currValue = (long)(System.DateTime.Now.Subtract(mintime)).TotalMinutes;
                            break;
                        case "sec":
                            dtofftime = System.DateTime.Now.AddSeconds(ToDoff);
                            currValue = (long)(System.DateTime.Now.Subtract(mintime)).TotalSeconds;
                            break;
                        default:
                            break;
                    }
                }
                //新有效充值区间
                if (currValue > Timevalue)
                {
                    DataTable dtPayTime = b_GM_Pay.Select_Where("PayTime < '" + System.DateTime.Now.ToString() + "'"
                        + " and PayTime > '" + dtofftime.ToString() + "'" +
                        " and ishidden=0 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "", "Money", "");
                    double rangevalue = 0;
                    if (dtPayTime != null && dtPayTime.Rows.Count > 0)
                    {                     
                        for (int i = 0; i < dtPayTime.Rows.Count; i++)
                        {
                            // The direct (double) cast requires the Money column to come back as a
                            // double.
                            rangevalue += (double)dtPayTime.Rows[i]["Money"];
                        }
                    }

                    // Hiding is considered only once the visible total in the window has reached
                    // the configured money threshold.
                    if (DataConverter.CDouble(range) <= rangevalue)
                    {
                        DataTable dt_rangeMoney = b_GM_Pay.Select_Where("ishidden=1 and Status=1 and AreaID=" + areaID + " and GMID=" + GMID + "", "*", "");

                        //得到比设定时间要早的时间
                        double diffDoff = 0 - DataConverter.CDouble(distance);
                        // distance is always counted in days, whatever unit says.
                        DateTime offtime = System.DateTime.Now.AddDays(diffDoff);
                       
                        DataRow[] dr = dt_rangeMoney.Select("PayTime<'" + System.DateTime.Now.ToString() + "'" + " and PayTime>'" + offtime.ToString() + "'");

                        // The recharge can still be hidden only while fewer than degree hidden
                        // records fall within the last distance days.
                        if (dr.Length < int.Parse( degree ))
                        {
                            //高于此概率的情况下返回1;
                               double gailv;
                                if (XmlContent != null && XmlContent != "")
                                {
                                    // ratio is a percentage, so "20" becomes 0.2.
                                    gailv = DataConverter.CDouble(GetSingleNodefordb(XmlContent, "ratio")) / 100;
                                }
                                else
                                {
                                    gailv = DataConverter.CDouble(GetSingleNode("ratio")) / 100;
                                }

                                double hiddenCount = DataConverter.CDouble(b_GM_Pay.isHidden(GMID, areaID));
                           
                                double successCount = DataConverter.CDouble(b_GM_Pay.success(GMID, areaID));
                                double FloatRatio = 0;
                                // Example: 3 hidden out of 20 successful gives 0.15, and 0.2 >
                                // 0.15 returns 1. If either count is zero the ratio is 0, so any
                                // positive gailv hides the recharge.
                                if (successCount == 0 || hiddenCount == 0)
                                { FloatRatio = 0; }
                                else
                                {
                                    FloatRatio = hiddenCount / successCount;
                                }
                                if (gailv > FloatRatio)
                                {
                                    return 1;
                                }
                        }
                    }
                }
            }
        }
        return 0;
    }

    #endregion

    private string DelStr(string str)
    {
        // Null or empty input yields an empty string, never null.
        if (string.IsNullOrEmpty(str))
            str = "";

        // Each listed character or sequence is removed outright, not replaced.
        str = str.Replace(";", "");
        str = str.Replace("'", "");
        str = str.Replace("&", "");
        str = str.Replace(" ", "");
        str = str.Replace("　", "");
        str = str.Replace("%20", "");
        str = str.Replace("--", "");
        str = str.Replace("==", "");
        str = str.Replace("<", "");
        str = str.Replace(">", "");
        str = str.Replace("%", "");

        return str;
    }

    //md5加密算法(删除'-'号)
    public static string GetMD5(string encypStr)
    {
        string retStr;
        MD5CryptoServiceProvider m5 = new MD5CryptoServiceProvider();
        // The text is encoded as gb2312 bytes before hashing, so non-ASCII input must match the
        // peer's encoding for the signatures to agree.
        byte[] inputBye = System.Text.Encoding.GetEncoding("gb2312").GetBytes(encypStr);
        byte[] outputBye = m5.ComputeHash(inputBye);
        retStr = System.BitConverter.ToString(outputBye);
        // BitConverter joins bytes with dashes, so removing them leaves 32 uppercase hex
        // characters.
        retStr = retStr.Replace("-", "").ToUpper();
        return retStr;
    }

    public static string GetMD5(string s, string _input_charset)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] t = md5.ComputeHash(Encoding.GetEncoding(_input_charset).GetBytes(s));
        StringBuilder sb = new StringBuilder(32);
        for (int i = 0; i < t.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, with a leading zero kept by PadLeft,
            // giving 32 characters for the 16-byte hash.
            sb.Append(t[i].ToString("x").PadLeft(2, '0'));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Sorts the array in place in ascending ordinal order and returns the same array instance.
    /// </summary>
    public static string[] BubbleSort(string[] r)
    {
        for (int i = 0; i < r.Length; i++)//冒泡排序法 
        {
            int j;
            string temp;
            bool IsChange = false;//有无交换标志
            // Each pass walks from the end toward index i, so the smallest remaining string moves
            // down to position i.
            for (j = r.Length - 2; j >= i; j--)
                if (string.CompareOrdinal(r[j + 1], r[j]) < 0)//交换
                {
                    temp = r[j + 1];
                    r[j + 1] = r[j];
                    r[j] = temp;
                    IsChange = true;
                }
            if (!IsChange) break;//本躺排序未发生交换，提前终止算法 
        }
        return r;
    }

    /// <summary> 
    /// 请求
    /// </summary> 
    /// <param name="a_strUrl"></param>
    /// <param name="timeout"></param>
    /// <returns></returns>
    public string Get_Http(string a_strUrl, int timeout)
    {
        string strResult;
        try
        {
            HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(a_strUrl);
            // The timeout is in milliseconds, as HttpWebRequest.Timeout expects.
            myReq.Timeout = timeout;
            HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse();
            Stream myStream = HttpWResp.GetResponseStream();
            StreamReader sr = new StreamReader(myStream, Encoding.Default);
            StringBuilder strBuilder = new StringBuilder();
            while (-1 != sr.Peek())
            {
                // ReadLine drops line breaks, so the response lines are joined together with
                // nothing between them.
                strBuilder.Append(sr.ReadLine());
            }

            strResult = strBuilder.ToString();
            sr.Close();
            HttpWResp.Close();
        }
        catch (Exception exp)
        {
            // Failures are not thrown; the caller gets the exception message behind an error
            // prefix in place of the body.
            strResult = "错误：" + exp.Message;
        }

        return strResult;
    }


    //获取单个节点的方法(查询节点的名称)
    private string GetSingleNode(string Nodetree)
    {
        try
        {
            // The config path is resolved relative to this page's folder.
            string Path = Server.MapPath("../../config/GameConfig.config");
            string str = FileSystemObject.ReadFile(Path);
            if (str != "")
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(str);
                XmlNode root = xdoc.SelectSingleNode("GameConfig");
                // A missing root or node makes this throw, and the catch turns that into an empty
                // string, the same result as an empty file.
                return root.SelectSingleNode(Nodetree).InnerText;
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
    /// Works like GetSingleNode but parses the XML passed in; malformed XML or a missing node also
    /// yields an empty string.
    /// </summary>
    private string GetSingleNodefordb(string XmlContent, string Nodetree)
    {
        try
        {
            string str = XmlContent;
            if (str != "")
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(str);
                XmlNode root = xdoc.SelectSingleNode("GameConfig");
                return root.SelectSingleNode(Nodetree).InnerText;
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
