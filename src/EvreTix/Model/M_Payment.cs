/*
 * Holds Payment row fields; B_Payment.Update writes Status, PlatformInfo and SuccessTime back by
 * PaymentID.
 */
using System;

namespace EvreTix.Model
{
    public class M_Payment
    {
        public int PaymentID { get; set; }
        public int Status { get; set; }
        public string PlatformInfo { get; set; } = "";
        public DateTime SuccessTime { get; set; }
    }
}
