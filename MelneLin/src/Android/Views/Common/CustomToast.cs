/*
 * Builds a card-style toast view by inflating a layout that holds an inner card, an image and a
 * label. The toast can fade in, or slide out toward the top or bottom. The outer card is made
 * transparent and copies the inner card's elevation and radius. XML attributes may override the
 * side, image, text colour, elevation and background. The _isHiding flag makes show and hide
 * idempotent: each call returns early when the toast is already in the requested state.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Definitions.Types;
using Google.Android.Material.Card;

namespace MelneLin.Android.Views.Common;

public class CustomToast : MaterialCardView
{
    /// <summary>
    /// Starts false, so ShowIfNeeded does nothing until the toast has been hidden once.
    /// </summary>
    private bool _isHiding = false;

    public CustomToast(Context context) : base(context)
    {
        this.Init(context);
    }

    public CustomToast(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        this.Init(context);
        // Each attribute uses a sentinel (-1 or null) to mean "not set", which leaves the defaults
        // from Init in place.
        var ta = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomToast);

        int translationSideId = ta.GetInt(
            Resource.Styleable.CustomToast_cardTranslationSide, -1);
        if (translationSideId != -1)
            this.TranslationSide = (ToastTranslationSide)translationSideId;

        int imageId = ta.GetResourceId(
            Resource.Styleable.CustomToast_cardImageSrc, -1);
        if (imageId != -1)
            this.Image.SetImageResource(imageId);

        var labelTextColor = ta.GetColorStateList(
            Resource.Styleable.CustomToast_cardTextColor);
        if (labelTextColor is not null)
            this.Label.SetTextColor(labelTextColor);

        float elevation = ta.GetDimension(
            Resource.Styleable.CustomToast_cardElevation, -1);
        // Both the outer and the inner card get the value, so their elevations stay equal.
        if (elevation != -1f)
            this.CardElevation = this.CardView.CardElevation = elevation;

        var cardBackground = ta.GetColorStateList(
            Resource.Styleable.CustomToast_cardBackgroundColor);
        if (cardBackground is not null)
            this.CardView.CardBackgroundColor = cardBackground;

        ta.Recycle();
    }

    public MaterialCardView CardView { get; private set; }
    public ImageView Image { get; private set; }
    public TextView Label { get; private set; }

    public ToastTranslationSide TranslationSide { get; set; }

    public void ShowIfNeeded(bool isAnimated = true)
    {
        if (!this._isHiding)
            return;

        this._isHiding = false;
        if (isAnimated)
        {
            // Visibility is restored when the animation starts, so the toast fades in from alpha 0
            // while its offset returns to 0.
            this.Animate().SetDuration(300).Alpha(1).TranslationY(0)
                .WithStartAction(new Java.Lang.Runnable(() => this.Visibility = ViewStates.Visible)).Start();
        }
        else
        {
            this.Visibility = ViewStates.Visible;
            this.Alpha = 1;
            this.TranslationY = 0;
        }
    }

    public void HideIfNeeded(
        bool isAnimated = true,
        Action onComplete = null)
    {
        var hideTo = this.TranslationSide == ToastTranslationSide.Bottom
            ? GravityFlags.Bottom
            : GravityFlags.Top;
        this.HideIfNeeded(hideTo, isAnimated, onComplete);
    }

    public void HideIfNeeded(
        GravityFlags hideTo,
        bool isAnimated = true,
        Action onComplete = null)
    {
        if (this._isHiding)
            return;

        this._isHiding = true;
        // Hiding moves the toast 100 pixels away: +100 (downward) for Bottom and -100 (upward) for
        // Top. With the default Bottom side, for example, it slides down.
        var translationY = 100;
        if (hideTo == GravityFlags.Top)
            translationY *= -1;

        if (isAnimated)
        {
            // Visibility changes to Invisible only after the fade ends. onComplete is invoked only
            // in this animated branch.
            this.Animate().SetDuration(300).Alpha(0).TranslationY(translationY).WithEndAction(new Java.Lang.Runnable(() =>
            {
                this.Visibility = ViewStates.Invisible;
                onComplete?.Invoke();
            })).Start();
        }
        else
        {
            this.Alpha = 0;
            this.TranslationY = translationY;
            this.Visibility = ViewStates.Invisible;
        }
    }

    private void Init(Context context)
    {
        var layoutInflater = LayoutInflater.From(context);
        // The layout is inflated with this view as its parent, so the views found below are its
        // children.
        layoutInflater?.Inflate(Resource.Layout.toast_custom, this);

        this.CardView = this.FindViewById<MaterialCardView>(Resource.Id.toast_container);
        this.Image = this.FindViewById<ImageView>(Resource.Id.toast_image);
        this.Label = this.FindViewById<TextView>(Resource.Id.toast_label);

        this.TranslationSide = ToastTranslationSide.Bottom;
        this.CardElevation = this.CardView.CardElevation;
        this.Radius = this.CardView.Radius;
        this.CardBackgroundColor = ColorStateList.ValueOf(Color.Transparent);
    }
}
