/*
 * Test fixtures for the running site. Site inserts the rows each test needs straight into the
 * database under fresh unique names and returns their ids. Browser drives pages over HTTP, keeping
 * cookies and replaying WebForms postbacks. Browser.Login ties the two together: it reads a user's
 * name from the database and posts the login form with the password every Site.User account
 * shares.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace EvreTix.Tests
{
    /// <summary>
    /// The running site (bash run.sh start) and its database; each test makes its own rows.
    /// </summary>
    public static class Site
    {
        public const string Url = "http://127.0.0.1:8080/";
        public const string Password = "pw123456";

        /// <summary>The first column of the first row; @p0, @p1 … are args.</summary>
        public static object Value(string sql, params object[] args)
        {
            using (var conn = new MySqlConnection("Server=localhost;Database=evretix;User ID=evretix;Password=evretix"))
            using (var cmd = new MySqlCommand(sql, conn))
            {
                for (int i = 0; i < args.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + i, args[i]);
                }
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        public static int Insert(string sql, params object[] args)
        {
            // The INSERT returns no rows, so ExecuteScalar yields the new id from the appended
            // SELECT LAST_INSERT_ID(). That value is per connection, so other tests' inserts
            // cannot change it.
            return Convert.ToInt32(Value(sql + "; SELECT LAST_INSERT_ID()", args));
        }

        public static string Unique(string prefix)
        {
            // Takes ten hex characters of a new GUID, so Unique("gm") gives "gm" plus 10
            // characters, distinct across tests and runs.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        public static int User(int groupID = 1)
        {
            // The password is stored as MySQL's MD5 of Password, which is how
            // B_User.GetUserByLogin checks it.
            return Insert("INSERT INTO UserInfo (UserName, UserPwd, GroupID) VALUES (@p0, MD5(@p1), @p2)", Unique("gm"), Password, groupID);
        }

        public static int Game(int doff)
        {
            return Insert("INSERT INTO Game (GameName, Doff) VALUES (@p0, @p1)", Unique("game"), doff);
        }

        public static int Area(int gID, int gmID, string name = "area", int condition = 0, int pointMax = 100, string rules = null)
        {
            // Sqlstr is built from the area name, and AssertPaid compares the queued GmSql text
            // against this stored value.
            return Insert("INSERT INTO Game_Area (AreaName, gID, GMID, PointMax, `Condition`, Sqlstr, Rules) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                name, gID, gmID, pointMax, condition, "UPDATE account SET vip=1 WHERE area=" + name, rules);
        }

        public static int Plat(string key, string groups = "1")
        {
            return Insert("INSERT INTO PayPlat (PayPlatName, MD5Key, UserGroups) VALUES (@p0, @p1, @p2)", Unique("plat"), key, groups);
        }

        /// <summary>A GM_Pay row paid hoursAgo; a pending one (status 0) gets its Payment row too. Returns the order number.</summary>
        public static string Pay(int gmID, int areaID, int platID, double money, int status = 0, int hidden = 0, double hoursAgo = 0, string gameUser = "player")
        {
            string num = Unique("N");
            Insert("INSERT INTO GM_Pay (PayNum, GMID, AreaID, GameUser, PayPlatID, PayTime, Money, Points, Status, IsHidden) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                num, gmID, areaID, gameUser, platID, DateTime.Now.AddHours(-hoursAgo), money, (int)money * 10, status, hidden);
            // Only pending orders get a Payment row for the callbacks to update; paid history rows
            // need none.
            if (status == 0)
            {
                Insert("INSERT INTO Payment (PaymentNum) VALUES (@p0)", num);
            }
            return num;
        }
    }

    /// <summary>A browser: keeps cookies, follows redirects, posts pages back with their hidden fields.</summary>
    public class Browser
    {
        private readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Site.Url) };
        public Uri Location;

        public string Get(string path)
        {
            HttpResponseMessage response = http.GetAsync(path).Result;
            // Location records the final URI after HttpClient follows redirects, which is how the
            // tests see where a request ended up.
            Location = response.RequestMessage.RequestUri;
            return response.Content.ReadAsStringAsync().Result;
        }

        public string PostBack(string path, params string[] fields)
        {
            var form = new Dictionary<string, string>();
            // Collects WebForms hidden fields, such as the view state, from a fresh GET of the
            // page. The pattern only matches inputs written with type, name, id and value in that
            // order.
            foreach (Match m in Regex.Matches(Get(path), "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            }
            for (int i = 0; i < fields.Length; i += 2)
            {
                // Caller fields come as name/value pairs and override the hidden fields, for
                // example __EVENTTARGET for a drop-down postback.
                form[fields[i]] = fields[i + 1];
            }
            // Posts to Location, where the GET ended, so a page reached through a redirect is
            // posted at its final address.
            HttpResponseMessage response = http.PostAsync(Location, new FormUrlEncodedContent(form)).Result;
            Location = response.RequestMessage.RequestUri;
            return response.Content.ReadAsStringAsync().Result;
        }

        public Browser Login(int userID)
        {
            string name = (string)Site.Value("SELECT UserName FROM UserInfo WHERE UserID=@p0", userID);
            PostBack("User/Login.aspx", "TxtUserName", name, "TxtPassword", Site.Password, "BtnLogin", "登录");
            return this;
        }
    }
}
