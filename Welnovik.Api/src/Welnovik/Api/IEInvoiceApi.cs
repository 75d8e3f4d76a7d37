/*
 * Refit contract for e-invoice submission. Single submit and status put the invoice id in the
 * route; batch submit posts a request body and receives a list of results.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Refit;
using Welnovik.Core.Models;

namespace Welnovik.Api;

/// <summary>الفوترة الإلكترونية (ZATCA) — submit an invoice/credit note, check status, batch.</summary>
public interface IEInvoiceApi
{
    /// <summary>
    /// POST with no body; invoice_id fills the route segment of the same name.
    /// </summary>
    [Post("/einvoice/submit/{invoice_id}")]
    Task<ApiEnvelope<EInvoiceResult>> SubmitAsync(long invoice_id, CancellationToken ct = default);

    [Get("/einvoice/status/{invoice_id}")]
    Task<ApiEnvelope<EInvoiceResult>> StatusAsync(long invoice_id, CancellationToken ct = default);

    [Post("/einvoice/submit-batch")]
    Task<ApiEnvelope<List<EInvoiceResult>>> SubmitBatchAsync([Body] EInvoiceBatchRequest req,
        CancellationToken ct = default);
}
