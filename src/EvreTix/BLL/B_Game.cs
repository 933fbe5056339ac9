/*
 * Looks up one Game row by gID, either its GameName or the whole row.
 */
using System;
using System.Data;

namespace EvreTix.BLL
{
    public class B_Game
    {
        public string getGameNameBygID(int gID)
        {
            // With no matching game the scalar is null, and Convert.ToString turns that into an
            // empty string.
            return Convert.ToString(SqlHelper.ExecuteScalar("SELECT GameName FROM Game WHERE gID=@gID", new { gID }));
        }

        public DataTable searchGame(int gID)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM Game WHERE gID=@gID", new { gID });
        }
    }
}
