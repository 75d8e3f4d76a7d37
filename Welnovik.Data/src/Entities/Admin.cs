using SQLite;

namespace Welnovik.Data.Entities;

/// <summary>Only the table exists offline; no columns beyond the sync ones are read.</summary>
[Table("users")]
public class UserEntity : SyncEntity
{
}

/// <summary>A role; PermissionsJson holds the server's permission list as JSON text.</summary>
[Table("roles")]
public class Role : SyncEntity
{
    public string Code { get; set; } = "";
    public string NameAr { get; set; } = "";
    public bool IsSystem { get; set; }
    public string PermissionsJson { get; set; } = "[]";
}

/// <summary>Only the table exists offline; no columns beyond the sync ones are read.</summary>
[Table("audit_log_entries")]
public class AuditLogEntry : SyncEntity
{
}

/// <summary>
/// The company's settings: a single row with Id 1. VatRate is a whole percentage, e.g. 14.
/// </summary>
[Table("company_settings")]
public class CompanySettingsEntity
{
    [PrimaryKey]
    public int Id { get; set; }
    public string NameAr { get; set; } = "";
    public string? NameEn { get; set; }
    public string? CommercialNo { get; set; }
    public string? TaxNo { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Address { get; set; }
    public string? LogoPath { get; set; }
    public string Currency { get; set; } = "EGP";
    public decimal VatRate { get; set; }
    public string DefaultLocale { get; set; } = "ar";
    public bool DrawerEnabled { get; set; }
    public bool EInvoiceEnabled { get; set; }
    public string? EInvoiceClientId { get; set; }
}
