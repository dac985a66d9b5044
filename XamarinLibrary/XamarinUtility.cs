using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace XamarinLibrary
{
    /// <summary>
    /// A support phone line: caption as shown, command dials it.
    /// </summary>
    public class PhoneItem
    {
        public string caption;
        public ICommand command;

        public PhoneItem(string caption)
        {
            this.caption = caption;
            // Only the digits and a leading plus are dialled: "8-800-000-00-00" dials 88000000000.
            var number = new string(caption.Where((c, i) => char.IsDigit(c) || (c == '+' && i == 0)).ToArray());
            command = new Command(() => XamarinUtility.CallNumber(number));
        }
    }

    public static class XamarinUtility
    {
        /// <summary>
        /// The support lines listed on the support pages.
        /// </summary>
        public static PhoneItem[] arrayPhones =
        {
            new PhoneItem("8-800-000-00-00"),
            new PhoneItem("+7 (000) 000-00-00"),
        };

        /// <summary>
        /// Opens the dialer with number.
        /// </summary>
        public static void CallNumber(string number)
        {
            Device.OpenUri(new Uri("tel:" + number));
        }

        /// <summary>
        /// Opens the mail app with a new message to mail about nameApp.
        /// </summary>
        public static void SendEmailSupport(string mail, string nameApp)
        {
            Device.OpenUri(new Uri($"mailto:{mail}?subject={Uri.EscapeDataString(nameApp ?? string.Empty)}"));
        }
    }
}
