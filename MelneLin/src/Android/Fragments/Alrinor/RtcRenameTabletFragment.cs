/*
 * Shows the tablet rename form in a floating dialog that is built with an always-visible
 * soft-input mode, so no posted keyboard request is needed. It uses the same layout and the same
 * title, hint, text and rename bindings as the phone form, and adds a close button bound to
 * NavigateBackCommand. The save button's state is computed here from State and NewName together
 * instead of through a binding. The listener detach, the listener itself and the failure
 * subscription are all handed to SubscriptionsDisposer, so nothing is kept in fields.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.OS;
using Android.Widget;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.InputFilters;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Alrinor;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using ReactiveUI;

namespace MelneLin.Android.Fragments.Alrinor;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class RtcRenameTabletFragment : FloatingDialogFragment<RtcRenameViewModel>,
                                       ITabletView
{
    /// <summary>
    /// StateAlwaysVisible is passed to the base dialog so the keyboard is shown when the dialog
    /// appears.
    /// </summary>
    public RtcRenameTabletFragment() : base(SoftInput.StateAlwaysVisible)
    {
    }

    protected override int LayoutResourceId => Resource.Layout.fragment_bottom_sheet_rtc_rename;

    public override View OnCreateView(
        LayoutInflater  inflater,
        ViewGroup?      container,
        Bundle?         savedInstanceState)
    {
        var view = base.OnCreateView(inflater, container, savedInstanceState);

        var itemName     = view.FindViewById<TextView>(Resource.Id.itemName);
        var rename       = view.FindViewById<ExtendedButton>(Resource.Id.rename);
        var _nameEditor  = view.FindViewById<TextInputEditText>(Resource.Id.nameEditor);

        // Focus is requested at once, so the editor receives input from the keyboard that the
        // soft-input mode shows.
        _nameEditor.RequestFocus();

        // The listener is a local, not a field; its disposal is registered with
        // SubscriptionsDisposer below.
        var actionListener = new DefaultEditorActionListener(OnNameEditorAction);
        _nameEditor.SetOnEditorActionListener(actionListener);

        _nameEditor.SetFilters(new IInputFilter[]
        {
            new InputFilterLengthFilter(30),
            new SingleWhiteSpaceInputFilter()
        });

        var set = CreateBindingSet();

        set
            .Bind(itemName)
            .For(x => x.Text)
            .ToTranslation("RtcRename.Rename");

        set
            .Bind(view.FindViewById<MaterialButton>(Resource.Id.close))
            .For(x => x.BindClick())
            .To(vm => vm.NavigateBackCommand);

        set
            .Bind(_nameEditor)
            .For(x => x.Text)
            .To(vm => vm.NewName);

        set
            .Bind(_nameEditor)
            .For(x => x.Hint)
            .To(vm => vm.NavigationParameter.RenamableItem)
            .WithConversion(new AnyExpressionConverter<IRenamableItem, string>(x =>
                x is ProjectItem
                    ? ViewModel.TextProvider.GetText("RtcRename.RenameProject.Placeholder")
                    : ViewModel.TextProvider.GetText("RtcRename.RenameScan.Placeholder")));

        set
            .Bind(rename)
            .For(x => x.BindClick())
            .To(vm => vm.RenameCommand);

        set
            .Bind(rename)
            .For(x => x.TextSource)
            .ToTranslation("Common.Save");

        set.Apply();

        // WhenAnyValue emits whenever State or NewName changes, so the button state is recomputed
        // from both values each time.
        SubscriptionsDisposer.AddSubscriptions([
            ViewModel.WhenAnyValue(x => x.State, x => x.NewName, (State, NewName) => new { State, NewName })
                .Subscribe(x =>
                {
                    if (x.State is PageStateType.Loading)
                    {
                        rename.State = ButtonState.Loading;
                        return;
                    }
                    // The comparison is culture-invariant and case-sensitive. For an item named
                    // "Scan 1", the NewName "Scan 1" disables the button, while "scan 1" or "Scan
                    // 2" leaves it enabled. A null NewName with a non-null Name also enables it.
                    rename.State = string.Equals(x.NewName, ViewModel.NavigationParameter.RenamableItem.Name,
                                                 StringComparison.InvariantCulture)
                                       ? ButtonState.Disabled
                                       : ButtonState.Default;
                }),
            Disposable.Create(() => _nameEditor?.SetOnEditorActionListener(null)),
            actionListener,
            Observable
                .FromEventPattern<MvxValueEventArgs<BaseInteractionResult>>(h => ViewModel.ViewInteraction.RequestedFailure += h,
                                                                            h => ViewModel.ViewInteraction.RequestedFailure -= h)
                .Subscribe(e => OnViewInteractionFailure(e.EventArgs))]);

        // The caret is placed at the end of the text after set.Apply() has filled the editor; a
        // null Text puts it at 0.
        _nameEditor.SetSelection(_nameEditor.Text?.Length ?? 0);

        return view;
    }

    /// <summary>
    /// Only Done runs RenameCommand and is reported as handled; other actions fall through to the
    /// default IME behaviour.
    /// </summary>
    private bool OnNameEditorAction(TextView? _, ImeAction actionId, KeyEvent? e)
    {
        if (actionId != ImeAction.Done)
            return false;

        ViewModel?.RenameCommand.Execute();
        return true;
    }
}
