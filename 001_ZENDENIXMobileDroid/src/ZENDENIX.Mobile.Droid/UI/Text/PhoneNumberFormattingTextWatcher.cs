/*
 * Reformats an EditText's digits into a (XXX) XXX-XXXX xN mask as the user types, keeping the
 * cursor the same distance from the end of the text. BeforeTextChanged records that distance and
 * whether characters are being deleted. AfterTextChanged masks the stripped text, and editedFlag
 * skips the one callback caused by its own Text assignment.
 */
using Android.Text;

namespace ZENDENIX.Mobile.Droid
{
    internal class PhoneNumberFormattingTextWatcher : TextWatcherBase
    {
        private bool backspacingFlag;
        private bool editedFlag;
        private int cursorComplement;

        public PhoneNumberFormattingTextWatcher() : base()
        {
        }

        public PhoneNumberFormattingTextWatcher(Android.Widget.EditText editText) : this()
        {
            this.editText = editText;
        }

        public override void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            // Counts the characters after the cursor; for example, 10 characters with the cursor
            // at 4 gives 6.
            cursorComplement = s.Length() - editText.SelectionStart;
            // The edit is a deletion when more characters are removed than inserted.
            backspacingFlag = count > after;
        }

        public override void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
        }

        public override void AfterTextChanged(IEditable s)
        {
            string str = s.ToString();
            string stripped = Strip(str);

            if (!editedFlag)
            {
                // Deletions are not reformatted, so mask characters can be erased. Text with fewer
                // than 3 stripped characters stays as typed.
                if (!backspacingFlag && stripped.Length >= 3)
                {
                    editedFlag = true;
                    editText.Text = Mask(stripped);
                    int selection = editText.Text.Length - cursorComplement;
                    
                    if (selection >= 0)
                    {
                        editText.SetSelection(selection);
                    }
                }
            }
            else
            {
                // Resets after the callback raised by the reformatting assignment.
                editedFlag = false;
            }
        }

        public string Strip(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            
            string clean = text.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "").Replace("+", "").Replace("x", "");

            return clean;
        }

        public string Mask(string digits)
        {
            if (string.IsNullOrEmpty(digits))
            {
                return digits;
            }
            
            // Eleven or more digits add an extension; for example, 21255501991 becomes (212)
            // 555-0199 x1.
            if (digits.Length >= 11)
            {
                return "(" + digits.Substring(0, 3) + ") " + digits.Substring(3, 3) + "-" + digits.Substring(6, 4) + " x" + digits.Substring(10);
            }
            
            // Six to ten digits; for example, 2125550 becomes (212) 555-0.
            if (digits.Length >= 6)
            {
                return "(" + digits.Substring(0, 3) + ") " + digits.Substring(3, 3) + "-" + digits.Substring(6);
            }
            
            if (digits.Length >= 3)
            {
                return "(" + digits.Substring(0, 3) + ") " + digits.Substring(3);
            }

            return digits;
        }
    }
}
