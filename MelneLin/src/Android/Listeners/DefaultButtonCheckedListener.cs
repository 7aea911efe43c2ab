/*
 * Adapts a delegate to MaterialButtonToggleGroup's checked-state callback. The group, the button
 * id and whether it became checked are forwarded unchanged, so a toggle group can be handled with
 * a lambda.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace MelneLin.Android.Listeners;

using Google.Android.Material.Button;

public class DefaultButtonCheckedListener : Java.Lang.Object, MaterialButtonToggleGroup.IOnButtonCheckedListener
{
    private readonly Action<MaterialButtonToggleGroup, int, bool> _onButtonChecked;

    public DefaultButtonCheckedListener(Action<MaterialButtonToggleGroup, int, bool> onButtonChecked)
    {
        _onButtonChecked = onButtonChecked;
    }

    public void OnButtonChecked(MaterialButtonToggleGroup? button, int id, bool isChecked)
    {
        _onButtonChecked(button, id, isChecked);
    }
}
