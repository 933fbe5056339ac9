/*
 * Inserts one GmSql row holding an area id, the SQL text queued for that area and its IsExecute
 * flag.
 */
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_GmSql
    {
        /// <summary>
        /// 排入分区待执行的激活SQL
        /// </summary>
        public int GetInsert(M_GmSql model)
        {
            return SqlHelper.ExecuteNonQuery("INSERT INTO GmSql (ExecuteGid, ExecuteSql, IsExecute) VALUES (@ExecuteGid, @ExecuteSql, @IsExecute)", model);
        }
    }
}
