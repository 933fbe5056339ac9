/*
 * Plays the two payment gateways against the running site. Wy sends a signed ReturnWy.aspx notice
 * and YeePay a signed ReturnYeePayCard.aspx card callback, each for an order made beforehand with
 * Site.Pay. The tests then read the database to check several outcomes. A good notice marks the
 * Payment and GM_Pay rows paid and queues the area's Sqlstr once, even when the notice is resent.
 * A bad signature keeps the order, a signed failure deletes it, and the hiding rules set IsHidden.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>The tests act as the gateways: 51 pay (ReturnWy) and YeePay's card callback.</summary>
    public class CallbackTests
    {
        private const string Key = "test-key";
        /// <summary>
        /// Joins the ids and amount packed into the single pass-through field, which is mark for Wy
        /// and p9_MP for YeePay.
        /// </summary>
        private const string Split = "{payonleysplit}";

        private static string Hex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", "");
        }

        private static string Wy(int plat, int gm, int area, string order, double money, string state = "1", string key = Key)
        {
            string mark = plat + Split + gm + Split + area + Split + money;
            // The sign is the uppercase hex MD5 of these fields in this fixed order with the key
            // last. Signing with any key other than the platform's MD5Key gives a notice the page
            // must reject.
            string sign = Hex(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes("customerid=77&sd51no=SD1&sdcustomno=" + order + "&mark=" + mark + "&key=" + key)));
            return new Browser().Get("User/Game/ReturnWy.aspx?mark=" + WebUtility.UrlEncode(mark) + "&state=" + state + "&customerid=77&sd51no=SD1&sdcustomno=" + order
                + "&ordermoney=" + money + "&sign=" + sign);
        }

        private static string YeePay(int plat, int game, int area, int gm, string order, string amount, string hmacKey = Key)
        {
            // Packs plat, game, area and GM, which is a different order from the Wy mark's plat,
            // GM, area and money.
            string mp = plat + Split + game + Split + area + Split + gm;
            string[] fields = { "r0_Cmd", "ChargeCardNotify", "r1_Code", "1", "p1_MerId", "10001", "p2_Order", order, "p3_Amt", amount, "p4_FrpId", "SZX",
                "p5_CardNo", "123456", "p6_confirmAmount", amount, "p7_realAmount", amount, "p8_cardStatus", "0", "p9_MP", mp, "pb_BalanceAmt", "", "pc_BalanceAct", "" };
            string data = "", query = "";
            // Walks the name/value pairs. The HMAC data is the values alone, joined in order with
            // the empty balance fields included, while the query gets each URL-encoded name=value.
            for (int i = 0; i < fields.Length; i += 2)
            {
                data += fields[i + 1];
                query += fields[i] + "=" + WebUtility.UrlEncode(fields[i + 1]) + "&";
            }
            // The hmac is sent as lowercase hex. SZX.VerifyCallback ignores case, so only the key
            // and the data decide a match.
            string hmac = Hex(new HMACMD5(Encoding.UTF8.GetBytes(hmacKey)).ComputeHash(Encoding.UTF8.GetBytes(data))).ToLower();
            return new Browser().Get("User/Game/ReturnYeePayCard.aspx?" + query + "hmac=" + hmac);
        }

        private static void AssertPaid(string order, int area, int hidden = 0)
        {
            Assert.Equal(1, Site.Value("SELECT Status FROM Payment WHERE PaymentNum=@p0 AND SuccessTime IS NOT NULL AND PlatformInfo<>''", order));
            Assert.Equal(1, Site.Value("SELECT Status FROM GM_Pay WHERE PayNum=@p0", order));
            Assert.Equal(hidden, Site.Value("SELECT IsHidden FROM GM_Pay WHERE PayNum=@p0", order));
            // MySQL returns COUNT(*) as a long, hence 1L. Exactly one pending row holding the
            // area's Sqlstr shows that a resent notice queued nothing twice.
            Assert.Equal(1L, Site.Value("SELECT COUNT(*) FROM GmSql WHERE ExecuteGid=@p0 AND ExecuteSql=(SELECT Sqlstr FROM Game_Area WHERE AreaID=@p0) AND IsExecute=0", area));
        }

        private static void AssertCount(long count, string order)
        {
            // A count of 1 means the order was left alone; 0 means both its Payment and GM_Pay
            // rows were deleted.
            Assert.Equal(count, Site.Value("SELECT COUNT(*) FROM Payment WHERE PaymentNum=@p0", order));
            Assert.Equal(count, Site.Value("SELECT COUNT(*) FROM GM_Pay WHERE PayNum=@p0", order));
        }

        [Fact]
        public void Wy_SignedSuccess_MarksTheOrderPaidAndQueuesTheAreasSql()
        {
            int gm = Site.User(), area = Site.Area(Site.Game(0), gm, condition: 0, pointMax: 100), plat = Site.Plat(Key);
            string order = Site.Pay(gm, area, plat, 100);

            Wy(plat, gm, area, order, 100);
            string page = Wy(plat, gm, area, order, 100); // the gateway's resent notice queues nothing more
            Assert.Contains("支付成功", page);
            Assert.Contains(order, page);
            AssertPaid(order, area);
        }

        [Fact]
        public void Wy_WrongSignKeepsTheOrder_ASignedFailureDeletesIt()
        {
            int gm = Site.User(), area = Site.Area(Site.Game(0), gm), plat = Site.Plat(Key);
            string order = Site.Pay(gm, area, plat, 100);

            // A forged sign must leave both rows in place. Only the correctly signed state 0 that
            // follows removes them.
            Assert.Contains("支付失败", Wy(plat, gm, area, order, 100, key: "forged"));
            AssertCount(1, order);
            Assert.Contains("支付失败", Wy(plat, gm, area, order, 100, state: "0"));
            AssertCount(0, order);
        }

        [Fact]
        public void HidingRules_TheAreasOwnElseTheConfigFile()
        {
            int gm = Site.User(), game = Site.Game(1), plat = Site.Plat(Key);
            // open: last hidden payment over 2 hours ago, at least 50 paid in those hours, under 60% hidden so far
            const string rules = "<GameConfig><isopen>open</isopen><ratio>60</ratio><doff>2</doff><unit>hour</unit><distance>1</distance>"
                + "<type>time</type><degree>1</degree><money>50</money></GameConfig>";
            // Both areas share the same rules, and each is paid through a different gateway, so
            // both callbacks are shown to read Rules.
            int ruled = Site.Area(game, gm, rules: rules), yee = Site.Area(game, gm, rules: rules);
            foreach (int area in new[] { ruled, yee })
            {
                // Each area gets a hidden 10 paid 25 hours ago and a visible 60 paid an hour ago.
                // So 60 falls within the last 2 hours against the minimum of 50. One of two
                // orders, or 10 of 70 in money, is hidden, which is below 60 either way.
                Site.Pay(gm, area, plat, 10, status: 1, hidden: 1, hoursAgo: 25);
                Site.Pay(gm, area, plat, 60, status: 1, hoursAgo: 1);
            }
            string order = Site.Pay(gm, ruled, plat, 100);
            Wy(plat, gm, ruled, order, 100);
            AssertPaid(order, ruled, hidden: 1);
            order = Site.Pay(gm, yee, plat, 100);
            YeePay(plat, game, yee, gm, order, "100.0");
            AssertPaid(order, yee, hidden: 1);

            // config/GameConfig.config: open, at least 100 paid in the last day
            int plain = Site.Area(game, gm, rules: "");
            Site.Pay(gm, plain, plat, 100, status: 1, hoursAgo: 1);
            order = Site.Pay(gm, plain, plat, 100);
            Wy(plat, gm, plain, order, 100);
            AssertPaid(order, plain, hidden: 1);
        }

        [Fact]
        public void YeePay_SignedSuccess_MarksTheOrderPaidAndQueuesTheAreasSql()
        {
            int gm = Site.User(), game = Site.Game(0), area = Site.Area(game, gm, condition: 1, pointMax: 100), plat = Site.Plat(Key);
            string order = Site.Pay(gm, area, plat, 50);

            YeePay(plat, game, area, gm, order, "50.0");
            string page = YeePay(plat, game, area, gm, order, "50.0"); // resent: queues nothing more
            Assert.Contains("非银行卡支付成功", page);
            Assert.Contains(order, page);
            AssertPaid(order, area);
        }

        [Fact]
        public void YeePay_TamperedHmac_KeepsTheOrder()
        {
            int gm = Site.User(), game = Site.Game(0), area = Site.Area(game, gm), plat = Site.Plat(Key);
            string order = Site.Pay(gm, area, plat, 50);

            // A forged hmac gets the not-successful page, and both order rows stay.
            Assert.Contains("非银行卡支付不成功", YeePay(plat, game, area, gm, order, "50.0", hmacKey: "forged"));
            AssertCount(1, order);
        }
    }
}
