/*
 * Holds one group of ticket comments as an observable collection. The first item of each batch
 * passed to the constructor or to AddRange is marked with IsFirstInGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Support;

public class TicketCommentGroupItemViewModel : MvxObservableCollection<TicketCommentItemViewModel>
{
    public TicketCommentGroupItemViewModel()
    {
    }

    public TicketCommentGroupItemViewModel(IEnumerable<TicketCommentItemViewModel> items)
        : base(items)
    {
        SetFirstInGroup(items);
    }

    public override void AddRange(IEnumerable<TicketCommentItemViewModel> items)
    {
        SetFirstInGroup(items);
        // The flag is set on the incoming items before they are added. An empty sequence flags
        // nothing.
        base.AddRange(items);
    }

    /// <summary>
    /// Throws ArgumentNullException on null. Otherwise it sets the flag only on the first element
    /// and never clears it on any other item, including items already in the collection.
    /// </summary>
    private void SetFirstInGroup(IEnumerable<TicketCommentItemViewModel> items)
    {
        if (items is null)
        {
            throw new ArgumentNullException(nameof(items));
        }

        if (items.FirstOrDefault() is { } first)
        {
            first.IsFirstInGroup = true;
        }
    }
}
