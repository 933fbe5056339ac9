/*
 * Reads PayPlat rows: the platforms open to a user group, or one platform as an M_PayPlat.
 */
using System.Data;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_PayPlat
    {
        /// <summary>
        /// 对用户组开放的支付平台（UserGroups 为逗号分隔的组ID）
        /// </summary>
        public DataTable GetPayPlatByGroup(int GroupID)
        {
            // FIND_IN_SET matches whole list items. Group 1 matches "1,12" but not "12", and a
            // space after a comma stops a match.
            return SqlHelper.ExecuteTable("SELECT PayPlatID, PayPlatName FROM PayPlat WHERE FIND_IN_SET(@GroupID, UserGroups)", new { GroupID });
        }

        public M_PayPlat GetPayPlatByid(int PayPlatID)
        {
            return SqlHelper.ExecuteModel<M_PayPlat>("SELECT * FROM PayPlat WHERE PayPlatID=@PayPlatID", new { PayPlatID });
        }
    }
}
