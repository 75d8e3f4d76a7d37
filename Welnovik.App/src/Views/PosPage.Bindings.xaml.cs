/*
 * Connects the point-of-sale view's controls to PosViewModel in code, with each binding resolved
 * by property name against the BindingContext the controls inherit. InitializeBindings covers
 * search, catalogue lists, the customer panel, cart totals, the shift gate and the error banner.
 * Payment buttons go through BindPaymentOption, which adds highlight triggers built by
 * PaymentMethodTrigger and ties each button to one shared command.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Welnovik.App.Services;
using Welnovik.App.ViewModels;

namespace Welnovik.App.Views;

public partial class PosPage : ContentView, IWindowContent
{
    void InitializeBindings()
    {
        // TwoWay, so text typed here is pushed back into SearchText.
        SearchEntry.SetBinding(Entry.TextProperty, nameof(PosViewModel.SearchText), BindingMode.TwoWay);
        // Pressing return runs SubmitSearchCommand, while SearchButton and RefreshButton both run
        // SearchCommand.
        SearchEntry.SetBinding(Entry.ReturnCommandProperty, nameof(PosViewModel.SubmitSearchCommand));
        SearchButton.SetBinding(Button.CommandProperty, nameof(PosViewModel.SearchCommand));
        DrawerTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(PosViewModel.OpenDrawerCommand));
        RefreshButton.SetBinding(Button.CommandProperty, nameof(PosViewModel.SearchCommand));

        CategoryList.SetBinding(ItemsView.ItemsSourceProperty, nameof(PosViewModel.Categories));
        ProductList.SetBinding(ItemsView.ItemsSourceProperty, nameof(PosViewModel.VisibleProducts));
        ItemCountLabel.SetBinding(Label.TextProperty, nameof(PosViewModel.ItemCount));

        CustomerNameLabel.SetBinding(Label.TextProperty, nameof(PosViewModel.CustomerLabel));
        CustomerPanel.SetBinding(VisualElement.IsVisibleProperty, nameof(PosViewModel.HasCustomer));
        // This path is a plain string, not nameof, so renaming CurrentBalance is not caught at
        // compile time.
        BalanceTotalLabel.SetBinding(Label.TextProperty, "SelectedCustomer.CurrentBalance");
        // Makes SelectedCustomer the context for CustomerDetails, so bindings inside it resolve
        // against the customer, not the view model.
        CustomerDetails.SetBinding(BindableObject.BindingContextProperty, nameof(PosViewModel.SelectedCustomer));
        ClearCustomerButton.SetBinding(VisualElement.IsVisibleProperty, nameof(PosViewModel.HasCustomer));
        CustomerBalanceRow.SetBinding(VisualElement.IsVisibleProperty, nameof(PosViewModel.HasCustomer));
        ClearCustomerButton.SetBinding(Button.CommandProperty, nameof(PosViewModel.ClearCustomerCommand));
        CustomerPickerButton.SetBinding(Button.CommandProperty, nameof(PosViewModel.OpenCustomerPickerCommand));

        CartList.SetBinding(ItemsView.ItemsSourceProperty, nameof(PosViewModel.Cart));
        SubtotalLabel.SetBinding(Label.TextProperty, nameof(PosViewModel.Subtotal));
        VatRateLabel.SetBinding(Label.TextProperty, nameof(PosViewModel.VatRate));
        TaxTotalLabel.SetBinding(Label.TextProperty, nameof(PosViewModel.TaxTotal));
        GrandTotalLabel.SetBinding(Label.TextProperty, nameof(PosViewModel.GrandTotal));
        // TwoWay, so AmountPaid receives whatever is typed.
        AmountEntry.SetBinding(Entry.TextProperty, nameof(PosViewModel.AmountPaid), BindingMode.TwoWay);

        // Each button passes its own payment code, which serves both as its command argument and
        // as the value that lights it up.
        BindPaymentOption(CashButton, PaymentOptions.Cash.Code);
        BindPaymentOption(CardButton, PaymentOptions.Card.Code);
        BindPaymentOption(BalanceButton, PaymentOptions.Balance.Code);
        BindPaymentOption(TransferButton, PaymentOptions.Transfer.Code);

        ChangeValueLabel.SetBinding(Label.TextProperty, nameof(PosViewModel.ChangeAmount));
        CashChangeLabel.SetBinding(Label.TextProperty, nameof(PosViewModel.ChangeAmount));

        ShiftGate.SetBinding(VisualElement.IsVisibleProperty, nameof(PosViewModel.ShiftGateBlocking));

        ErrorLabel.SetBinding(Label.TextProperty, nameof(PosViewModel.ErrorMessage));
        // Hides ErrorBanner only while ErrorMessage is exactly null. Any other value leaves
        // IsVisible at its normal setting.
        var noError = new DataTrigger(typeof(VisualElement))
        {
            Binding = new Binding(nameof(PosViewModel.ErrorMessage)),
            Value = null
        };
        noError.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        ErrorBanner.Triggers.Add(noError);
    }

    void BindPaymentOption(Button button, string code)
    {
        // All three triggers test the same condition, so border colour, width and text colour
        // switch on together and revert together when PaymentMethod moves to another code.
        button.Triggers.Add(PaymentMethodTrigger(code, Button.BorderColorProperty, Color.FromArgb("#991B1B")));
        button.Triggers.Add(PaymentMethodTrigger(code, Button.BorderWidthProperty, 2.0));
        button.Triggers.Add(PaymentMethodTrigger(code, Button.TextColorProperty, Colors.White));
        button.SetBinding(Button.CommandProperty, nameof(PosViewModel.SetPaymentMethodCommand));
        // A fixed parameter per button, so the shared SetPaymentMethodCommand learns which option
        // was pressed.
        button.CommandParameter = code;
    }

    static DataTrigger PaymentMethodTrigger(string code, BindableProperty property, object value)
    {
        // Fires while the bound PaymentMethod equals this button's code.
        var trigger = new DataTrigger(typeof(Button))
        {
            Binding = new Binding(nameof(PosViewModel.PaymentMethod)),
            Value = code
        };
        trigger.Setters.Add(new Setter { Property = property, Value = value });
        return trigger;
    }
}
