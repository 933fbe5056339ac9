/*
 * Holds the PayPlat columns ExecuteModel fills for one platform.
 */
namespace EvreTix.Model
{
    public class M_PayPlat
    {
        public string PayPlatName { get; set; } = "";
        public string MD5Key { get; set; } = "";
    }
}
