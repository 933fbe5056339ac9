/*
 * Logs a GM into the running site and checks the payment list page. It must show only the GM's own
 * successful, visible payments, split them into pages, narrow them by game user name, and answer
 * bad date input with an alert.
 */
using Xunit;

namespace EvreTix.Tests
{
    public class PaymentTests
    {
        [Fact]
        public void GmSeesHisSuccessfulVisiblePayments_AndSearchNarrowsThem()
        {
            int gm = Site.User(), other = Site.User(), game = Site.Game(0);
            int area = Site.Area(game, gm), otherArea = Site.Area(game, other), plat = Site.Plat("k");
            string first = Site.Pay(gm, area, plat, 10, status: 1, gameUser: "alice");
            string second = Site.Pay(gm, area, plat, 20, status: 1, gameUser: "bob");
            string hidden = Site.Pay(gm, area, plat, 30, status: 1, hidden: 1);
            string failed = Site.Pay(gm, area, plat, 40, status: 0);
            string others = Site.Pay(other, otherArea, plat, 50, status: 1);
            // Twenty more old payments push the list past one page, so a page 2 option appears.
            // Searching for alice then leaves too few rows for it.
            for (int i = 0; i < 20; i++)
            {
                Site.Pay(gm, area, plat, 1, status: 1, hoursAgo: 48, gameUser: "carol");
            }
            Browser browser = new Browser().Login(gm);

            string page = browser.Get("User/Payment.aspx");
            Assert.Contains(first, page);
            Assert.Contains(second, page);
            Assert.DoesNotContain(hidden, page);
            Assert.DoesNotContain(failed, page);
            Assert.DoesNotContain(others, page);
            Assert.Contains("<option value=\"2\">2</option>", page);

            page = browser.PostBack("User/Payment.aspx", "GameNum", "alice", "search", "搜索");
            Assert.Contains(first, page);
            Assert.DoesNotContain(second, page);
            Assert.DoesNotContain("<option value=\"2\">2</option>", page);

            // An end date before the start date must raise the ordering alert, and a date with
            // month 13 and day 45 must raise the format alert.
            page = browser.PostBack("User/Payment.aspx", "startDate", "2026-12-02", "endDate", "2026-12-01", "search", "搜索");
            Assert.Contains("alert('开始时间大于结束时间", page);

            page = browser.PostBack("User/Payment.aspx", "startDate", "2026-13-45", "search", "搜索");
            Assert.Contains("alert('时间格式不正确", page);
        }
    }
}
