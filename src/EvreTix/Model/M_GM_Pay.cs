/*
 * Holds one GM_Pay order row. SqlHelper.ExecuteModel fills it, and B_GM_Pay.InsertUpdate writes it
 * back whole.
 */
using System;

namespace EvreTix.Model
{
    public class M_GM_Pay
    {
        public int PayID { get; set; }
        public string PayNum { get; set; } = "";
        public int GMID { get; set; }
        public int AreaID { get; set; }
        public string GameUser { get; set; } = "";
        public int PayPlatID { get; set; }
        public DateTime PayTime { get; set; } = DateTime.Now;
        public double Money { get; set; }
        public int Points { get; set; }
        /// <summary>
        /// The default is a single space, not an empty string, so a REPLACE that never set CardNum
        /// stores one space.
        /// </summary>
        public string CardNum { get; set; } = " ";
        public int Status { get; set; }
        public int IsHidden { get; set; }
        public int IsSend { get; set; }
        public int IsChange { get; set; }
    }
}
