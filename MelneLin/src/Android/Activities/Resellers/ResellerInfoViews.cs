/*
 * Holds references to the widgets of a reseller info screen in one immutable object, letting the
 * set of eleven views travel as a single value. The constructor takes each widget once and exposes
 * it unchanged through a get-only property.
 */
using Android.Widget;
using Google.Android.Material.Button;
using MvvmCross.DroidX.RecyclerView;

namespace MelneLin.Android.Activities.Resellers
{
    public class ResellerInfoViews
    {
        /// <summary>
        /// No argument is checked here, so a null passed in stays null in its property for the
        /// object's whole lifetime.
        /// </summary>
        public ResellerInfoViews(
            TextView header,
            MaterialButton close,
            TextView certificationHeader,
            MvxRecyclerView certificationsList,
            TextView scannersHeader,
            MvxRecyclerView scannersList,
            TextView aboutHeader,
            TextView aboutDescription,
            MaterialButton address,
            MaterialButton phone,
            MaterialButton email)
        {
            Header = header;
            Close = close;
            CertificationHeader = certificationHeader;
            CertificationsList = certificationsList;
            ScannersHeader = scannersHeader;
            ScannersList = scannersList;
            AboutHeader = aboutHeader;
            AboutDescription = aboutDescription;
            Address = address;
            Phone = phone;
            Email = email;
        }

        public TextView Header { get; }

        public MaterialButton Close { get; }

        public TextView CertificationHeader { get; }
        /// <summary>
        /// Both lists are typed as MvvmCross recycler views, so callers get the binding-aware list
        /// type without a cast.
        /// </summary>
        public MvxRecyclerView CertificationsList { get; }

        public TextView ScannersHeader { get; }
        public MvxRecyclerView ScannersList { get; }

        public TextView AboutHeader { get; }

        public TextView AboutDescription { get; }

        /// <summary>
        /// The contact fields are buttons rather than text views, unlike the about section above.
        /// </summary>
        public MaterialButton Address { get; }
        public MaterialButton Phone { get; }
        public MaterialButton Email { get; }
    }
}
