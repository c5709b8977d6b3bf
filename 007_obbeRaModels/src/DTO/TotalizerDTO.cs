/*
 * Carries a register's number, its totalizer reading as a decimal, and the last product.
 */
namespace obbeRa.Models.DTO
{
    public class TotalizerDTO
    {
        public TotalizerDTO()
        {

        }
        public int registerNumber { get; set; }
        public decimal totalizer { get; set; }
        public string lastProduct { get; set; }
    }
}
