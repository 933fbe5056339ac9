/*
 * Queries Game_Area rows. It can list a GM's areas ordered by AreaID, within one game or across
 * all games, find the GMID that owns an area, or load one area as an M_Game_Area.
 */
using System;
using System.Data;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_Game_Area
    {
        public DataTable searchAreaByUser(int GMID, int gID)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM Game_Area WHERE GMID=@GMID AND gID=@gID ORDER BY AreaID", new { GMID, gID });
        }

        public DataTable searchAreaByGMID(int GMID)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM Game_Area WHERE GMID=@GMID ORDER BY AreaID", new { GMID });
        }

        /// <summary>
        /// 分区所属GM
        /// </summary>
        public int getGMIDByAreaID(int AreaID)
        {
            // An unknown AreaID gives a null scalar, which Convert.ToInt32 maps to 0, so a result
            // of 0 means no owner was found.
            return Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT GMID FROM Game_Area WHERE AreaID=@AreaID", new { AreaID }));
        }

        public M_Game_Area searchGArea(int AreaID)
        {
            return SqlHelper.ExecuteModel<M_Game_Area>("SELECT * FROM Game_Area WHERE AreaID=@AreaID", new { AreaID });
        }
    }
}
