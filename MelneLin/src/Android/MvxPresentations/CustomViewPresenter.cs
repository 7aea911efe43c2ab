/*
 * Extends the MvvmCross Android presenter with two presentation hints, a root-activity attribute
 * and a dialog path. A pop hint closes activities one by one until it has closed the one whose
 * view model type is the target. A push-multiple hint starts several activities at once. The root
 * attribute clears the current task before showing its view. Dialog fragments can still be shown
 * after the fragment manager has saved its state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MelneLin.Definitions.MvxPresentationHints;
using MvvmCross.Base;
using MvvmCross.Presenters;


namespace MelneLin.Android.MvxPresentations;

public class CustomViewPresenter : MvxAndroidViewPresenter
{
    public CustomViewPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies)
    {
        AddPresentationHintHandler<MvxPopPresentationHint>(async h =>
        {
            IMvxViewModel? viewModelToPass = (CurrentActivity as MvxActivity)?.ViewModel;
            // Each pass closes the top activity and waits 50 ms for CurrentActivity to update. It
            // returns true once the closed view model is of the target type, so the target itself
            // is closed too. It returns false when no MvxActivity is left.
            while (viewModelToPass != null)
            {
                await CloseActivity(viewModelToPass, new MvxActivityPresentationAttribute());
                await Task.Delay(50);
                if (viewModelToPass.GetType() == h.ViewModelToPopTo)
                    return true;

                viewModelToPass = (CurrentActivity as MvxActivity)?.ViewModel;
            }

            return false;
        });   
        AddPresentationHintHandler<MvxPushMultiplePresentationHint>(async hint =>
        {
            var currentActivity = CurrentActivity;

            if (currentActivity is null)
                return false;

            // One intent is built per view model instance. StartActivities shows the last one,
            // with the others stacked below it in the back stack.
            currentActivity.StartActivities(hint.TargetViewModels
                .Select(vm => CreateIntentForRequest(new MvxViewModelInstanceRequest(vm))).ToArray());

            return true;
        });
    }

    public override void RegisterAttributeTypes()
    {
        base.RegisterAttributeTypes();
        AttributeTypesToActionsDictionary.Register<MvxRootActivityPresentationAttribute>(
            async (type, presentation, request) =>
            {
                // FinishAffinity finishes the current activity and those below it in the same
                // task, so the newly shown activity becomes the root.
                CurrentActivity?.FinishAffinity();
                return await ShowActivity(type, presentation, request);

            },
            async (viewModel, presentation) => await CloseActivity(viewModel, presentation));
    }

    protected override Task<bool> ShowDialogFragment(Type view, MvxDialogFragmentPresentationAttribute attribute,
        MvxViewModelRequest request)
    {
        if (CurrentFragmentManager is null)
            return Task.FromResult(false);

        // Once state is saved, a normal fragment commit throws, so this case takes a path that
        // commits allowing state loss.
        if (CurrentFragmentManager.IsStateSaved)
            return ShowDialogFragmentIfStateIsSaved(attribute, request);

        return base.ShowDialogFragment(view, attribute, request);
    }

    private Task<bool> ShowDialogFragmentIfStateIsSaved(MvxDialogFragmentPresentationAttribute attribute,
        MvxViewModelRequest request)
    {
        if (CurrentActivity == null)
            throw new InvalidOperationException("CurrentActivity is null");

        if (CurrentFragmentManager == null)
            throw new InvalidOperationException(
                "CurrentFragmentManager is null. Cannot create Fragment Transaction.");

        if (attribute.ViewType == null)
            throw new InvalidOperationException("MvxDialogFragmentPresentationAttribute.ViewType is null");

        var tag = attribute.Tag ?? attribute.ViewType.FragmentJavaName();
        var fragment = CreateFragment(CurrentActivity.SupportFragmentManager, attribute, attribute.ViewType);
        var dialogFragment = (DialogFragment)fragment;
        // An instance request already carries its view model; any other request has MvvmCross load
        // it.
        if (request is MvxViewModelInstanceRequest instanceRequest)
        {
            fragment.ViewModel = instanceRequest.ViewModelInstance;
        }
        else
        {
            fragment.LoadViewModelFrom(request, null);
        }

        dialogFragment.Cancelable = attribute.Cancelable;
        CurrentFragmentManager.BeginTransaction().Add(dialogFragment, tag).CommitAllowingStateLoss();
        return Task.FromResult(true);
    }
}

/// <summary>
/// A marker attribute: views tagged with it are shown through the handler registered in
/// RegisterAttributeTypes, which finishes the existing task first.
/// </summary>
public class MvxRootActivityPresentationAttribute : MvxActivityPresentationAttribute
{
}
