/*
 * Maps the customers table with contact details, credit limit, current balance and loyalty points;
 * Tier defaults to "regular" and new customers start active.
 */
using SQLite;

namespace Welnovik.Data.Entities;

[Table("customers")]
public class Customer : SyncEntity
{
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
    [Indexed]
    public string? Phone { get; set; }
    public string? PhoneAlt { get; set; }
    public string? Email { get; set; }
    public string? Address { get; set; }
    public string? TaxNo { get; set; }
    public decimal CreditLimit { get; set; }
    public decimal CurrentBalance { get; set; }
    public string Tier { get; set; } = "regular";
    public int LoyaltyPoints { get; set; }
    public string? Notes { get; set; }
    public bool IsActive { get; set; } = true;
}
