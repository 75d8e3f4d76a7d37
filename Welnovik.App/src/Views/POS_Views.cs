using Welnovik.App.Services;
using Welnovik.Data.Entities;

namespace Welnovik.App.Views;

public partial class PosPage
{
}

public partial class InvoicesPage
{
}

public partial class InvoiceDetailPage
{
}
