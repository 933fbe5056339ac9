/*
 * Central MySQL access for the BLL classes. Each call builds a command on a new connection from
 * the EvreTix connection string and binds every public property of args as @Name. It then runs the
 * command and disposes the connection. ExecuteScalar and ExecuteModel are built on ExecuteTable
 * and read only the first row.
 */
using System;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace EvreTix.BLL
{
    /// <summary>
    /// 数据库访问：参数取自 args 对象的同名属性（@名称）
    /// </summary>
    internal static class SqlHelper
    {
        private static MySqlCommand Command(string sql, object args)
        {
            MySqlCommand cmd = new MySqlCommand(sql, new MySqlConnection(ConfigurationManager.ConnectionStrings["EvreTix"].ConnectionString));
            if (args != null)
            {
                foreach (var p in args.GetType().GetProperties())
                {
                    // Every property becomes a parameter, used in the SQL or not, so a whole model
                    // such as M_GM_Pay can be passed as args.
                    cmd.Parameters.AddWithValue("@" + p.Name, p.GetValue(args, null));
                }
            }
            return cmd;
        }

        public static DataTable ExecuteTable(string sql, object args = null)
        {
            DataTable dt = new DataTable();
            using (MySqlCommand cmd = Command(sql, args))
            using (cmd.Connection)
            {
                // The data adapter opens and closes the connection itself, so this method needs no
                // Open, unlike ExecuteNonQuery.
                new MySqlDataAdapter(cmd).Fill(dt);
            }
            return dt;
        }

        public static int ExecuteNonQuery(string sql, object args)
        {
            using (MySqlCommand cmd = Command(sql, args))
            using (cmd.Connection)
            {
                cmd.Connection.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        public static object ExecuteScalar(string sql, object args)
        {
            DataTable dt = ExecuteTable(sql, args);
            // Returns null when there are no rows. A SQL NULL in the first cell comes back as
            // DBNull.Value.
            return dt.Rows.Count > 0 ? dt.Rows[0][0] : null;
        }

        /// <summary>
        /// 首行填入新的实体，没有记录时返回空实体
        /// </summary>
        public static T ExecuteModel<T>(string sql, object args) where T : new()
        {
            T model = new T();
            DataTable dt = ExecuteTable(sql, args);
            if (dt.Rows.Count > 0)
            {
                foreach (var p in typeof(T).GetProperties())
                {
                    // Properties without a matching column, and NULL cells, keep the model's
                    // initial values. ChangeType converts the rest, for example a long COUNT into
                    // an int property.
                    if (dt.Columns.Contains(p.Name) && dt.Rows[0][p.Name] != DBNull.Value)
                    {
                        p.SetValue(model, Convert.ChangeType(dt.Rows[0][p.Name], p.PropertyType), null);
                    }
                }
            }
            return model;
        }
    }
}
