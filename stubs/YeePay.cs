// Stand-in for the YeePay merchant SDK (namespace com.yeepay.cmbn), which no package registry serves.
// Only the members that User/Game/ReturnYeePayCard.aspx.cs calls, written from that caller.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace com.yeepay.cmbn
{
    public static class FormatQueryString
    {
        public static string GetQueryString(string name)
        {
            return HttpContext.Current.Request.QueryString[name] ?? "";
        }
    }

    public class SZXCallbackResult
    {
        public string R1_Code { get; set; }
        public string ErrMsg { get; set; }
    }

    public static class SZX
    {
        /// <summary>
        /// Checks hmac: the HMAC-MD5, keyed with merchantKey, of the fields before it in this order (UTF-8, hex).
        /// </summary>
        public static SZXCallbackResult VerifyCallback(string merchantKey, string r0_Cmd, string r1_Code, string p1_MerId, string p2_Order, string p3_Amt,
            string p4_FrpId, string p5_CardNo, string p6_confirmAmount, string p7_realAmount, string p8_cardStatus, string p9_MP,
            string pb_BalanceAmt, string pc_BalanceAct, string hmac)
        {
            string data = r0_Cmd + r1_Code + p1_MerId + p2_Order + p3_Amt + p4_FrpId + p5_CardNo + p6_confirmAmount + p7_realAmount + p8_cardStatus + p9_MP + pb_BalanceAmt + pc_BalanceAct;
            using (HMACMD5 mac = new HMACMD5(Encoding.UTF8.GetBytes(merchantKey ?? "")))
            {
                string expected = BitConverter.ToString(mac.ComputeHash(Encoding.UTF8.GetBytes(data))).Replace("-", "");
                bool ok = string.Equals(expected, hmac, StringComparison.OrdinalIgnoreCase);
                return new SZXCallbackResult { R1_Code = r1_Code, ErrMsg = ok ? "" : "hmac mismatch" };
            }
        }
    }
}
