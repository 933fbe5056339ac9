/*
 * Holds the Game_Area columns ExecuteModel fills for one area; other columns are dropped.
 */
namespace EvreTix.Model
{
    public class M_Game_Area
    {
        public int gID { get; set; }
        public int PointMax { get; set; }
        public int Condition { get; set; }
        public string Sqlstr { get; set; } = "";
        public string Rules { get; set; } = "";
    }
}
