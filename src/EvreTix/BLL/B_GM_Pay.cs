/*
 * Reads and writes GM_Pay order rows through SqlHelper. List queries return DataTables, a single
 * lookup returns an M_GM_Pay, and per-GM, per-area counts of successful (Status=1) orders return
 * ints. SelectOrder and Select_Where splice the caller's text into the SQL as it is. The other
 * methods bind named parameters from anonymous objects or from the model.
 */
using System;
using System.Data;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_GM_Pay
    {
        /// <summary>
        /// 订单及其分区名，strWhere 以 " where" 开头
        /// </summary>
        public DataTable SelectOrder(string strWhere)
        {
            // The LEFT JOIN keeps orders whose AreaID has no Game_Area row, with a null AreaName.
            // Aliasing the derived table back to GM_Pay lets strWhere name columns bare or as
            // GM_Pay.x.
            return SqlHelper.ExecuteTable("SELECT * FROM (SELECT GM_Pay.*, Game_Area.AreaName FROM GM_Pay LEFT JOIN Game_Area ON GM_Pay.AreaID=Game_Area.AreaID) GM_Pay" + strWhere + " ORDER BY PayTime DESC");
        }

        public DataTable Select_Where(string where, string fields, string order)
        {
            // WHERE is always written, so where must not be empty. An empty order string leaves
            // out the ORDER BY clause.
            return SqlHelper.ExecuteTable("SELECT " + fields + " FROM GM_Pay WHERE " + where + (order != "" ? " ORDER BY " + order : ""));
        }

        /// <summary>
        /// 按订单号取订单，没有时返回空实体
        /// </summary>
        public M_GM_Pay GetPayBypmn(string PayNum)
        {
            return SqlHelper.ExecuteModel<M_GM_Pay>("SELECT * FROM GM_Pay WHERE PayNum=@PayNum", new { PayNum });
        }

        /// <summary>
        /// PayID 为 0 时新增，否则整行更新
        /// </summary>
        public int InsertUpdate(M_GM_Pay model)
        {
            // REPLACE writes every listed column from model, so the caller must pass a fully
            // loaded model. Any property left unset is stored as the model's default, for example
            // CardNum's single space.
            return SqlHelper.ExecuteNonQuery("REPLACE INTO GM_Pay (PayID, PayNum, GMID, AreaID, GameUser, PayPlatID, PayTime, Money, Points, CardNum, Status, IsHidden, IsSend, IsChange)"
                + " VALUES (@PayID, @PayNum, @GMID, @AreaID, @GameUser, @PayPlatID, @PayTime, @Money, @Points, @CardNum, @Status, @IsHidden, @IsSend, @IsChange)", model);
        }

        public int GetDelete(int PayID)
        {
            return SqlHelper.ExecuteNonQuery("DELETE FROM GM_Pay WHERE PayID=@PayID", new { PayID });
        }

        /// <summary>
        /// GM在分区中被隐藏的成功订单数
        /// </summary>
        public int isHidden(int GMID, int AreaID)
        {
            return Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT COUNT(*) FROM GM_Pay WHERE GMID=@GMID AND AreaID=@AreaID AND Status=1 AND IsHidden=1", new { GMID, AreaID }));
        }

        /// <summary>
        /// GM在分区中的成功订单数
        /// </summary>
        public int success(int GMID, int AreaID)
        {
            return Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT COUNT(*) FROM GM_Pay WHERE GMID=@GMID AND AreaID=@AreaID AND Status=1", new { GMID, AreaID }));
        }
    }
}
