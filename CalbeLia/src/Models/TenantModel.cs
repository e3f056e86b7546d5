/*
 * A tenant; ToComputerModel looks tenants up by customer code to get their names.
 */
namespace CalbeLia.Models
{
    public class TenantModel
    {
        public int TenantId { get; set; }
        public string CustomerCode { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
