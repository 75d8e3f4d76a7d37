/*
 * Request body listing the invoice IDs for a batch e-invoice call, serialized as invoice_ids. The
 * list starts empty.
 */
using System.Collections.Generic;

namespace Welnovik.Core.Models;

using System.Text.Json.Serialization;

public sealed class EInvoiceBatchRequest
{
    [JsonPropertyName("invoice_ids")] public List<long> InvoiceIds { get; set; } = new();
}
