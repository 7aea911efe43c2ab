/*
 * Shows a bottom sheet where the user scrolls a snapping vertical list of time zones and confirms
 * one. OnCreateView wires the list adapter, a skeleton mediator that shows placeholder rows while
 * the view model's State carries the TimeZonesLoading flag, and bindings from State to the
 * progress view and the select button. The select command receives a delegate that returns, at
 * click time, the adapter position of the row the snap helper has settled on. A PropertyChanged
 * handler, added in OnCreateView and removed in OnDestroy, pads the list once loading ends.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Helpers;
using MelneLin.Android.Views;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Ray;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;

namespace MelneLin.Android.Fragments.Ray;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class RayTimeZoneSettingsFragment : BottomSheetFragment<RayTimeZoneSettingsViewModel>
{
    /// <summary>
    /// Kept as a field so the property-changed handler can reach the list after OnCreateView
    /// returns.
    /// </summary>
    private RecyclerView? _timeZonesList;

    protected override int LayoutResourceId => Resource.Layout.fragment_ray_time_zone_settings;

    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        var view = base.OnCreateView(inflater, container, savedInstanceState);
        var headerTextView = view.FindViewById<TextView>(Resource.Id.header_text);
        var progressView = view.FindViewById<View>(Resource.Id.progress_view);
        _timeZonesList = view.FindViewById<RecyclerView>(Resource.Id.time_zones_list);
        var selectButton = view.FindViewById<ExtendedButton>(Resource.Id.action_button);
        selectButton.Loader = selectButton.AddLoader();

        var adapter = new TimeZoneAdapter((IMvxAndroidBindingContext)BindingContext)
        {
            ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.list_item_ray_time_zone)
        };
        _timeZonesList.SetAdapter(adapter);
        var layoutManager = new LinearLayoutManagerWrapper(Context!, LinearLayoutManager.Vertical, false);
        _timeZonesList.SetLayoutManager(layoutManager);

        // After a fling the snap helper settles on one row, and that row is what the select
        // command receives.
        var snapHelper = new LinearSnapHelper();
        snapHelper.AttachToRecyclerView(_timeZonesList);

        var skeletonController = new SkeletonRecyclerViewMediator(
            _timeZonesList,
            new RayTimeZoneSkeletonAdapter(),
            adapter);

        // Placeholder rows are swapped out when this fires with false, so the scroll targets the
        // view model's current zone among the real items.
        skeletonController.IsSkeletonChanged += (_, isSkeleton) =>
        {
            if (isSkeleton)
                return;

            _timeZonesList.SmoothScrollToPosition(ViewModel.CurrentTimeZoneIndex);
        };

        var set = CreateBindingSet();

        set.Bind(headerTextView)
            .For(x => x.Text)
            .ToTranslation(nameof(TranslationsModel.RayTimeZoneSettings) + '.' + nameof(TranslationsModel.RayTimeZoneSettings.Header));

        set.Bind(adapter)
            .For(x => x.ItemsSource)
            .To(vm => vm.TimeZonesCollection);

        set.Bind(skeletonController)
            .For(x => x.IsSkeleton)
            .To(vm => vm.State)
            .WithConversion(new AnyExpressionConverter<RayTimeZoneSettingsStateType, bool>(x => x.HasFlag(RayTimeZoneSettingsStateType.TimeZonesLoading)), false);

        set.Bind(progressView)
            .BindVisible()
            .To(vm => vm.State)
            .WithConversion(new AnyExpressionConverter<RayTimeZoneSettingsStateType, bool>(x => !x.HasFlag(RayTimeZoneSettingsStateType.TimeZonesLoading)), false);

        set.Bind(selectButton)
            .For(x => x.Text)
            .ToTranslation(nameof(TranslationsModel.RayTimeZoneSettings) + '.' + nameof(TranslationsModel.RayTimeZoneSettings.Select));

        set.Bind(selectButton)
            .For(x => x.BindClick())
            .To(vm => vm.SelectCommand)
            .CommandParameter(new Func<int>(() => _timeZonesList.GetChildAdapterPosition(snapHelper.FindSnapView(layoutManager))));

        set.Bind(selectButton)
            .For(x => x.Enabled)
            .To(vm => vm.State)
            .WithConversion(new AnyExpressionConverter<RayTimeZoneSettingsStateType, bool>(x => x == RayTimeZoneSettingsStateType.Default), false);

        set.Bind(selectButton)
            .For(x => x.State)
            .To(vm => vm.State)
            .WithConversion(new AnyExpressionConverter<RayTimeZoneSettingsStateType, ButtonState>(x =>
                    x == RayTimeZoneSettingsStateType.TimeZoneUpdating
                        ? ButtonState.Loading
                        : ButtonState.Default),
                false);

        set.Apply();

        // Paired with the unsubscription in OnDestroy.
        ViewModel.PropertyChanged += ViewModelOnPropertyChanged;

        return view;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if (ViewModel != null)
        {
            ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
        }
    }

    private void ViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(ViewModel.State))
            return;

        if (ViewModel.State.HasFlag(RayTimeZoneSettingsStateType.TimeZonesLoading))
            return;

        // Padding is applied only while the top padding is zero, so after the first call this
        // check makes later State changes return early.
        if (_timeZonesList!.PaddingTop != 0)
            return;

        // Converts 96 dp to pixels for the device density, then sets it as top and bottom padding
        // while keeping the left and right padding.
        var paddingSize = DimensUtils.DpToPx(Context!, 96);
        _timeZonesList.SetPadding(
            _timeZonesList.PaddingLeft,
            paddingSize,
            _timeZonesList.PaddingRight,
            paddingSize);
    }
}
