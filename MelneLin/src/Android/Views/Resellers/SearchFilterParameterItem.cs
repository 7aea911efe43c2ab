/*
 * A Material text-style button for one selectable search filter entry. It is labelled with a
 * certification's text or a scanner's name, and gets no text for any other item type. A
 * subscription to the item's IsSelected changes recolors the background tint, text and stroke on
 * each change. The subscription is disposed when the button leaves its window and is not
 * recreated, so a button that is attached again no longer follows selection.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MelneLin.ViewModels.Resellers;
using DynamicData.Aggregation;
using DynamicData.Binding;
using Google.Android.Material.Button;
using System;
using System.Linq.Expressions;

namespace MelneLin.Android.Views.Resellers
{
    public class SearchFilterParameterItem<TSearchParameter> : MaterialButton, View.IOnAttachStateChangeListener
        where TSearchParameter : class
    {
        /// <summary>
        /// Kept so the selection subscription can be disposed on detach.
        /// </summary>
        readonly IDisposable _isSelectedSubscription;

        public SearchFilterParameterItem(Context context, SearchItem<TSearchParameter> item) : base(context, null, Resource.Attribute.textButtonStyle)
        {
            Item = item;
            
            Text = item.Item switch
            {
                CertificationItem ci => ci.Text,
                ScannerItem si => si.Name,
                _ => null
            };

            _isSelectedSubscription = item
                .WhenValueChanged(x => x.IsSelected)
                .Subscribe(isSelected =>
                {
                    BackgroundTintList = context.GetColorStateList(isSelected ? Resource.Color.colorPrimary5 : Resource.Color.c_FFFFFF);
                    SetTextColor(context.GetColorStateList(isSelected ? Resource.Color.colorPrimary : Resource.Color.c_313131));
                    StrokeColor = context.GetColorStateList(isSelected ? Resource.Color.colorPrimary5 : Resource.Color.c_E5E5E5);
                });

            // The button registers itself, so its own detach callback ends the subscription.
            this.AddOnAttachStateChangeListener(this);
        }

        public SearchItem<TSearchParameter> Item { get; }

        public void OnViewAttachedToWindow(View attachedView)
        { }

        public void OnViewDetachedFromWindow(View detachedView)
        {
            _isSelectedSubscription?.Dispose();
        }
    }
}
