/*
 * Drives the running site over HTTP. One GM gets 21 areas in one game, plus decoy areas owned by
 * another GM or placed in another game. The first test checks that only the GM's first 20 areas
 * show, that the total reads 21, and that posting the drop-down to 2 shows the 21st. The second
 * checks that an anonymous visit lands on the login page and that a failed login stays there with
 * its message.
 */
using Xunit;

namespace EvreTix.Tests
{
    public class AreaListTests
    {
        [Fact]
        public void GmSeesHisAreasOfTheGame_TwentyAPage_AndTheDropDownTurnsThePage()
        {
            int gm = Site.User(), other = Site.User(), game = Site.Game(0);
            for (int i = 1; i <= 21; i++)
            {
                // Zero padding keeps every name the same length, so no name is the prefix of
                // another. Each Contains and DoesNotContain check therefore matches exactly one
                // area.
                Site.Area(game, gm, "mine" + i.ToString("00"));
            }
            Site.Area(game, other, "others");
            Site.Area(Site.Game(0), gm, "elsewhere");
            Browser browser = new Browser().Login(gm);

            string page = browser.Get("manage/Select/AreaList.aspx?gID=" + game);
            Assert.Contains((string)Site.Value("SELECT GameName FROM Game WHERE gID=@p0", game), page);
            Assert.Contains("<td>mine01</td>", page);
            Assert.Contains("<td>mine20</td>", page);
            Assert.DoesNotContain("mine21", page);
            Assert.DoesNotContain("others", page);
            Assert.DoesNotContain("elsewhere", page);
            Assert.Contains("<span id=\"Allnum\">21</span>", page);

            page = browser.PostBack("manage/Select/AreaList.aspx?gID=" + game, "__EVENTTARGET", "DropDownList1", "DropDownList1", "2");
            Assert.Contains("/manage/Select/AreaList.aspx", browser.Location.AbsolutePath);
            Assert.Contains("<td>mine21</td>", page);
            Assert.DoesNotContain("mine01", page);
        }

        [Fact]
        public void VisitorLandsOnLogin_AndAWrongPasswordStaysThere()
        {
            var browser = new Browser();
            browser.Get("manage/Select/AreaList.aspx?gID=1");
            Assert.Equal("/User/Login.aspx", browser.Location.AbsolutePath);

            string page = browser.PostBack("User/Login.aspx", "TxtUserName", "gm1", "TxtPassword", "wrong", "BtnLogin", "登录");
            Assert.Equal("/User/Login.aspx", browser.Location.AbsolutePath);
            Assert.Contains("用户名或密码错误", page);
        }
    }
}
