/*
 * A flat, transparent card that shows a memory string and two battery readouts, each with a text
 * label and a RtcBatteryIcon. Init inflates the layout into the card and binds the children to an
 * AlrinorFacadeSubscriber view model with a single MvvmCross binding set. The two battery rows get
 * identical bindings from a table of (text view, icon, source expression) tuples, so adding a row
 * means adding one tuple. Values flow only after Apply, once the binding context has a data
 * context.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using MelneLin.ViewModels.Alrinor;
using Google.Android.Material.Card;
using MvvmCross.Binding.BindingContext;
using System;
using System.Linq.Expressions;
using MelneLin.Converters;
using MvvmCross.Platforms.Android.Binding;

namespace MelneLin.Android.Views.Rtc
{
    /**
     * <summary>Information about RTC</summary>
     */
    public class RtcInfoView : MaterialCardView, IMvxBindingContextOwner
    {
        // <inheritdoc />
        public RtcInfoView(Context context) : base(context)
        {
            // Both constructors go through Init, so creating the card in code or from XML gives
            // the same bindings.
            Init(context);
        }

        // <inheritdoc />
        public RtcInfoView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        // <inheritdoc />
        public IMvxBindingContext BindingContext { get; set; }

        // <summary>Initialize view</summary>
        private void Init(Context context)
        {
            // The binding context must exist before CreateBindingSet below can attach bindings to
            // it.
            this.CreateBindingContext();

            // Inflating with this card as the root puts the layout's children inside it, so the
            // FindViewById calls below resolve them.
            LayoutInflater.FromContext(context).Inflate(Resource.Layout.rtc_info_view, this);

            // No elevation and a transparent background leave only the inflated content visible.
            CardElevation = 0;
            CardBackgroundColor = context.Resources.GetColorStateList(global::Android.Resource.Color.Transparent, default);

            // connection tab
            var memoryTextView = FindViewById<TextView>(Resource.Id.tv_info_memory)!;

            //// 1 battery
            var batteryTextView = FindViewById<TextView>(Resource.Id.tv_info_battery)!;
            var batteryIcon = FindViewById<RtcBatteryIcon>(Resource.Id.rtc_info_battery_icon)!;

            //// 2 battery
            var batterySecondTextView = FindViewById<TextView>(Resource.Id.tv_info_battery_second)!;
            var batterySecondIcon = FindViewById<RtcBatteryIcon>(Resource.Id.rtc_info_battery_second_icon)!;

            // Source paths in this set are typed against AlrinorFacadeSubscriber.
            var set = this.CreateBindingSet<RtcInfoView, AlrinorFacadeSubscriber>();

            set.Bind(memoryTextView)
                .For(x => x.Text)
                .To(vm => vm.MemoryStr);

            // bind two battery items
            var tuples = new(TextView, RtcBatteryIcon, Expression<Func<AlrinorFacadeSubscriber, object>>)[]
            {
                (batteryTextView, batteryIcon, vm => vm.BatteryStatus.LowSidePercent),
                (batterySecondTextView, batterySecondIcon, vm => vm.BatteryStatus.HighSidePercent),
            };

            foreach (var (alrinorBatteryTextView, alrinorRtcBatteryIcon, exp) in tuples)
            {
                // The label shows the value rounded to a whole percent, for example 47.6 becomes
                // "48%".
                set.Bind(alrinorBatteryTextView)
                    .For(x => x.Text)
                    .To(exp)
                    .WithConversion(
                        new AnyExpressionConverter<double, string>(x => $"{Math.Round(x)}%")
                    );

                // The target is addressed by the custom binding name "TextViewTextColorBinding",
                // and the converter yields a colour resource id rather than a colour value. A
                // value of 0 or less selects red00.
                set.Bind(alrinorBatteryTextView)
                    .For("TextViewTextColorBinding")
                    .To(exp)
                    .WithConversion(
                        new AnyExpressionConverter<double, int>(x => x > 0 ? Resource.Color.rtc_battery_text : Resource.Color.red00)
                    );

                // The icon receives the raw double, but its setter applies the step filter, so the
                // label may read 43% while the icon still shows 40.
                set.Bind(alrinorRtcBatteryIcon)
                    .For(x => x.Percent)
                    .To(exp);
            }

            // None of the bindings above take effect until this call.
            set.Apply();
        }
    }
}
