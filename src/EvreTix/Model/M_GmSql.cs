/*
 * Holds the values B_GmSql.GetInsert writes as one GmSql row.
 */
namespace EvreTix.Model
{
    public class M_GmSql
    {
        public int ExecuteGid { get; set; }
        public string ExecuteSql { get; set; } = "";
        public int IsExecute { get; set; }
    }
}
