using System;
using System.Globalization;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// What a payment is set up for: the amount in minor units (pence, cents), its currency, the
    /// shopper's country and reference.
    /// </summary>
    public class PaymentSetupRequest
    {
        public long Amount { get; set; }
        public string Currency { get; set; }
        public string CountryCode { get; set; }
        public string ShopperReference { get; set; }
    }

    /// <summary>
    /// The screen on which a payment is set up before the payment provider takes over: amount,
    /// currency and country fields and a pay button. The button hands a PaymentSetupRequest to the
    /// hosting activity, which must implement PaymentRequestListener.
    /// </summary>
    public class PaymentDataEntryFragment : Android.Support.V4.App.Fragment
    {
        public interface PaymentRequestListener
        {
            void onPaymentRequested(PaymentSetupRequest paymentSetupRequest);
        }

        EditText editAmount;
        EditText editCurrency;
        EditText editCountry;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Context context = Activity;
            var layout = new LinearLayout(context);
            layout.Orientation = Orientation.Vertical;

            editAmount = new EditText(context);
            editAmount.Hint = "Amount";
            editAmount.Text = "0.00";
            layout.AddView(editAmount);

            editCurrency = new EditText(context);
            editCurrency.Hint = "Currency";
            editCurrency.Text = "GBP";
            layout.AddView(editCurrency);

            editCountry = new EditText(context);
            editCountry.Hint = "Country";
            editCountry.Text = "GB";
            layout.AddView(editCountry);

            var buttonPay = new Button(context);
            buttonPay.Text = "Pay";
            buttonPay.Click += (sender, e) => RequestPayment();
            layout.AddView(buttonPay);

            return layout;
        }

        void RequestPayment()
        {
            decimal amount;
            if (!decimal.TryParse(editAmount?.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount < 0)
            {
                Toast.MakeText(Activity, "Please enter a valid amount", ToastLength.Short).Show();
                return;
            }

            var request = new PaymentSetupRequest
            {
                Amount = (long)Math.Round(amount * 100m),
                Currency = string.IsNullOrWhiteSpace(editCurrency?.Text) ? "GBP" : editCurrency.Text.Trim().ToUpperInvariant(),
                CountryCode = string.IsNullOrWhiteSpace(editCountry?.Text) ? "GB" : editCountry.Text.Trim().ToUpperInvariant(),
                ShopperReference = (Activity?.Application as CoreApplication)?.RuntimeDeviceGUID
            };

            var listener = Activity as PaymentRequestListener;
            if (listener != null) listener.onPaymentRequested(request);
        }
    }
}
