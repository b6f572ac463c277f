using System;
using System.Linq;
using Android.Text;
using Android.Widget;

namespace Core
{
    /// <summary>
    /// Keeps a card number field in groups of four digits ("4111 1111 1111 1111") as it is typed:
    /// anything that is not a digit is dropped, at most 19 digits are kept, and the cursor goes to
    /// the end after each change.
    /// </summary>
    public class CreditCardTextWatcher : Java.Lang.Object, ITextWatcher
    {
        readonly EditText editText;
        bool formatting = false;

        public CreditCardTextWatcher(EditText editText)
        {
            this.editText = editText;
        }

        public static string Format(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            string digits = new string(text.Where(char.IsDigit).Take(19).ToArray());
            var groups = Enumerable.Range(0, (digits.Length + 3) / 4)
                .Select(i => digits.Substring(i * 4, Math.Min(4, digits.Length - i * 4)));
            return string.Join(" ", groups);
        }

        public void AfterTextChanged(IEditable s)
        {
            if (formatting || editText == null) return;
            formatting = true;
            try
            {
                string current = editText.Text ?? string.Empty;
                string formatted = Format(current);
                if (formatted != current)
                {
                    editText.Text = formatted;
                    editText.SetSelection(formatted.Length);
                }
            }
            finally
            {
                formatting = false;
            }
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
        }
    }
}
