/*
 * Shows a rename form for phones inside a bottom-sheet dialog: a title, a name editor bound to the
 * view model's NewName, and a save button bound to RenameCommand whose loading look follows the
 * view model's State. The keyboard is requested both when the dialog is shown and on every resume,
 * each time after a short delay and only if the editor takes focus. Pressing Done on the keyboard
 * runs the same RenameCommand as the button. Failure interactions raised by the view model go to
 * OnViewInteractionFailure through a subscription handed to SubscriptionsDisposer. The editor's
 * action listener is detached and disposed in OnDestroyView.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.InputFilters;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Alrinor;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.TextField;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Fragments.Alrinor;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class RtcRenamePhoneFragment : BottomSheetFragment<RtcRenameViewModel>,
                                      IDialogInterfaceOnShowListener,
                                      IPhoneView
{
    /// <summary>
    /// Kept as a field because ShowKeyboard and OnDestroyView need the editor after OnCreateView;
    /// it stays null until OnCreateView runs.
    /// </summary>
    private TextInputEditText?         _nameEditor;
    /// <summary>
    /// Kept so OnDestroyView can dispose the listener after detaching it from the editor.
    /// </summary>
    private DefaultEditorActionListener? _nameEditorActionListener;

    protected override int LayoutResourceId => Resource.Layout.fragment_bottom_sheet_rtc_rename;

    public override Dialog OnCreateDialog(Bundle? savedInstanceState)
    {
        var dialog = (BottomSheetDialog)base.OnCreateDialog(savedInstanceState);
        // Registering this fragment as the show listener makes OnShow request the keyboard once
        // the dialog is actually on screen.
        dialog.SetOnShowListener(this);
        // AdjustResize shrinks the window when the keyboard opens, so the editor and the save
        // button stay above it.
        dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
        return dialog;
    }

    public void OnShow(IDialogInterface? dialog)
    {
        ShowKeyboard();
    }

    public override void OnResume()
    {
        base.OnResume();
        ShowKeyboard();
    }

    public override View OnCreateView(
        LayoutInflater  inflater,
        ViewGroup?      container,
        Bundle?         savedInstanceState)
    {
        var view = base.OnCreateView(inflater, container, savedInstanceState);

        var itemName     = view.FindViewById<TextView>(Resource.Id.itemName);
        _nameEditor      = view.FindViewById<TextInputEditText>(Resource.Id.nameEditor);
        var rename       = view.FindViewById<ExtendedButton>(Resource.Id.rename);

        _nameEditor.SetOnEditorActionListener(_nameEditorActionListener =
          new DefaultEditorActionListener(OnNameEditorAction));

        // Input is capped at 30 characters, and SingleWhiteSpaceInputFilter is applied to every
        // edit as well.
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
            .Bind(_nameEditor)
            .For(x => x.Text)
            .To(vm => vm.NewName);

        // The hint depends on the item type: a ProjectItem gets the project placeholder, and any
        // other IRenamableItem gets the scan placeholder.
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

        // Only Loading maps to the loading button; every other state shows the default button, so
        // this binding never disables it.
        set
            .Bind(rename)
            .For(x => x.State)
            .To(vm => vm.State)
            .WithConversion(new AnyExpressionConverter<PageStateType, ButtonState>(x =>
                x is PageStateType.Loading
                    ? ButtonState.Loading
                    : ButtonState.Default));

        set
            .Bind(rename)
            .For(x => x.Text)
            .ToTranslation("Common.Save");

        // None of the bindings declared above take effect until the set is applied.
        set.Apply();

        // The remove handler detaches from RequestedFailure when the subscription is disposed, so
        // the view model does not keep calling into this fragment.
        SubscriptionsDisposer.Add(
            Observable
                .FromEventPattern<MvxValueEventArgs<BaseInteractionResult>>(h => ViewModel.ViewInteraction.RequestedFailure += h,
                                                                            h => ViewModel.ViewInteraction.RequestedFailure -= h)
                .Subscribe(e => OnViewInteractionFailure(e.EventArgs)));

        return view;
    }

    public override void OnDestroyView()
    {
        base.OnDestroyView();
        // The listener is detached before it is disposed, so the editor is not left holding a
        // disposed listener.
        _nameEditor?.SetOnEditorActionListener(null);
        _nameEditorActionListener?.Dispose();
    }

    /// <summary>
    /// Returning true marks Done as handled. Any other action returns false and keeps the default
    /// IME behaviour.
    /// </summary>
    private bool OnNameEditorAction(TextView? _, ImeAction actionId, KeyEvent? e)
    {
        if (actionId == ImeAction.Done)
        {
            ViewModel?.RenameCommand.Execute();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs after a 50 ms delay on the editor's queue and can run twice, once from OnShow and once
    /// from OnResume. If RequestFocus returns false, the keyboard is not requested.
    /// </summary>
    private void ShowKeyboard()
    {
        _nameEditor.PostDelayed(() =>
        {
            if (!_nameEditor.RequestFocus())
                return;

            var inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.ShowSoftInput(_nameEditor, ShowFlags.Implicit);
        }, 50);
    }
}
