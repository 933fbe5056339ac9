/*
 * Reads, updates and deletes Payment rows, looked up by PaymentNum and changed by PaymentID.
 */
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_Payment
    {
        /// <summary>
        /// 按订单号取支付记录，没有时返回空实体
        /// </summary>
        public M_Payment GetPaymentByName(string PaymentNum)
        {
            return SqlHelper.ExecuteModel<M_Payment>("SELECT * FROM Payment WHERE PaymentNum=@PaymentNum", new { PaymentNum });
        }

        public int Update(M_Payment model)
        {
            // Only Status, PlatformInfo and SuccessTime change. The return value is the affected
            // row count, which is 0 when no row has that PaymentID.
            return SqlHelper.ExecuteNonQuery("UPDATE Payment SET Status=@Status, PlatformInfo=@PlatformInfo, SuccessTime=@SuccessTime WHERE PaymentID=@PaymentID", model);
        }

        public int Del(int PaymentID)
        {
            return SqlHelper.ExecuteNonQuery("DELETE FROM Payment WHERE PaymentID=@PaymentID", new { PaymentID });
        }
    }
}
