/*
 * An Entry subtype with no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace AutoGRAPHMobile.CustomRenderers
{
    public class OTPAutoFillControl : Entry
    {
        public OTPAutoFillControl()
        {
        }
    }
}
