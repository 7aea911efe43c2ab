/*
 * Narrows MvvmCross's view-model-to-view pairs by device form factor. Phones get no view marked
 * ITabletView, and other devices get no view marked IPhoneView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Services.Interfaces;
using MvvmCross.ViewModels;

namespace MelneLin.Android.Services;

public class PlatformMvxViewModelViewLookupBuilder : MvxViewModelViewLookupBuilder 
{
    private readonly IPlatformDeviceInfo _platformDeviceInfo;
    private readonly Type _tabletViewType = typeof(ITabletView);
    private readonly Type _phoneViewType = typeof(IPhoneView);

    public PlatformMvxViewModelViewLookupBuilder(IPlatformDeviceInfo platformDeviceInfo)
    {
        _platformDeviceInfo = platformDeviceInfo;
    }

    protected override IEnumerable<KeyValuePair<Type, Type>> FilterViews(
        IEnumerable<KeyValuePair<Type, Type>> views)
    {
        // Duplicate pairs are removed first; views that implement neither marker interface are
        // kept on every device.
        if (!_platformDeviceInfo.IsPhone())
            return views.Distinct().Where(v => !this._phoneViewType.IsAssignableFrom(v.Value));

        return views.Distinct().Where(v => !this._tabletViewType.IsAssignableFrom(v.Value));
    }
}
