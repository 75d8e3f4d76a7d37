namespace Welnovik.App.ViewModels;

/// <summary>One payment button of the POS; Code is the method stored on the invoice and its payment.</summary>
public sealed class PaymentOption
{
    public PaymentOption(string code) => Code = code;

    public string Code { get; }
}

/// <summary>
/// The four POS payment methods. The codes are the ones the invoice lists and the receipt label
/// (InvoiceListRow.MethodLabel): "credit" (آجل) charges the customer's balance.
/// </summary>
public static class PaymentOptions
{
    public static readonly PaymentOption Cash = new("cash");
    public static readonly PaymentOption Card = new("card");
    public static readonly PaymentOption Balance = new("credit");
    public static readonly PaymentOption Transfer = new("bank_transfer");
}
