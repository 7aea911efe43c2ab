/*
 * Shows ticket comments that the view model supplies in groups as one flat RecyclerView list. The
 * GroupedItemsSource setter flattens all groups, in order, into an observable list that becomes
 * ItemsSource, then subscribes both to the outer collection and to each group. The outer handler
 * appends the items of added groups and rebuilds the flat list on reset, remove or replace. The
 * group handler appends items added inside a group. CommentViewHolder fills each row by hand from
 * the item view model, including a vertically chained list of attachment views.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Views.Support;
using MelneLin.Helpers;
using MelneLin.ViewModels.Support;
using Microsoft.Extensions.Logging;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.ViewModels;

namespace MelneLin.Android.Adapters
{
    public class TicketCommentsAdapter : MvxRecyclerAdapter
    {
        private readonly ILogger<TicketCommentsAdapter> _logger;

        /// <summary>
        /// The flat list shown by the RecyclerView; it is the same instance assigned to
        /// ItemsSource, so changes made to it are what the displayed rows follow.
        /// </summary>
        private MvxObservableCollection<TicketCommentItemViewModel> _itemsSource;
        private MvxObservableCollection<TicketCommentGroupItemViewModel> _groupedItemsSource;

        public TicketCommentsAdapter(ILogger<TicketCommentsAdapter> logger)
        {
            _logger = logger;
        }
        
        public MvxObservableCollection<TicketCommentGroupItemViewModel> GroupedItemsSource
        {
            get => _groupedItemsSource;
            set
            {
                // Assigning the same collection again returns early, so its handlers are not
                // attached twice.
                if (_groupedItemsSource == value)
                {
                    return;
                }

                // Detaching from the old outer collection and its groups first stops events from a
                // discarded source from changing the new flat list.
                if (_groupedItemsSource is INotifyCollectionChanged oldSource)
                {
                    oldSource.CollectionChanged -= GroupedItemsSourceOnCollectionChanged;
                }
                
                _groupedItemsSource
                    ?.OfType<INotifyCollectionChanged>()
                    .ForEach(x => x.CollectionChanged -= GroupedItemsSourceGroupOnCollectionChanged);

                _groupedItemsSource = value;
                // Each group is treated as the sequence of its comment items. E.g. groups [A: c1,
                // c2] and [B: c3] give the flat list c1, c2, c3, and a null source gives an empty
                // list.
                ItemsSource = _itemsSource = new MvxObservableCollection<TicketCommentItemViewModel>(value?
                    .SelectMany(x => x as IEnumerable<TicketCommentItemViewModel>).ToList() ??
                    new List<TicketCommentItemViewModel>());

                if (_groupedItemsSource is INotifyCollectionChanged newSource)
                {
                    newSource.CollectionChanged += GroupedItemsSourceOnCollectionChanged;
                }
                
                _groupedItemsSource?
                    .OfType<INotifyCollectionChanged>()
                    .ForEach(x => x.CollectionChanged += GroupedItemsSourceGroupOnCollectionChanged);
            }
        }

        /// <summary>
        /// The view type is used directly as the layout resource to inflate.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater
                .FromContext(parent.Context)
                .Inflate(viewType, parent, false);
            
            return new CommentViewHolder(view);
        }

        /// <summary>
        /// The position indexes the flat list, not the groups.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((CommentViewHolder)holder).Bind(_itemsSource.ElementAt(position));
        }

        private void GroupedItemsSourceOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Detaching before attaching lets every current group, including newly added ones, end
            // up with exactly one group handler.
            _groupedItemsSource
                ?.OfType<INotifyCollectionChanged>()
                .ForEach(x =>
                {
                    x.CollectionChanged -= GroupedItemsSourceGroupOnCollectionChanged;
                    x.CollectionChanged += GroupedItemsSourceGroupOnCollectionChanged;
                });
            
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    try
                    {
                        // Items of added groups go to the end of the flat list. A cast failure,
                        // e.g. a non-group item, is logged at debug level and the change is
                        // ignored.
                        var newItems = e.NewItems
                            ?.Cast<TicketCommentGroupItemViewModel>()
                            .ToList();
                        
                        if (newItems?.Any() != true)
                        {
                            return;
                        }

                        _itemsSource.AddRange(newItems.SelectMany(x => x as IEnumerable<TicketCommentItemViewModel>));
                    }
                    catch (Exception exception)
                    {
                        _logger.LogDebug(exception, "Couldn't add new group items");
                    }
                    break;
                // Reset, remove and replace rebuild the flat list from what remains in the groups.
                // The groups that left, which remove and replace list, are detached first.
                case NotifyCollectionChangedAction.Reset:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    // Groups still present in the outer collection by reference, e.g. a group
                    // replaced by itself, keep their handler. A reset has no old items, so nothing
                    // is detached there.
                    e.OldItems
                        ?.OfType<INotifyCollectionChanged>()
                        .Where(x => _groupedItemsSource?.Any(g => ReferenceEquals(g, x)) != true)
                        .ForEach(x => x.CollectionChanged -= GroupedItemsSourceGroupOnCollectionChanged);
                    _itemsSource.ReplaceWith(_groupedItemsSource?
                        .SelectMany(x => x as IEnumerable<TicketCommentItemViewModel>).ToList() ??
                        new List<TicketCommentItemViewModel>());
                    break;
                // Move on groups leaves the flat list as it is.
                case NotifyCollectionChangedAction.Move:
                    break;
                default:
                    _logger.LogDebug("CollectionChanged type {Action} is not implemented", e.Action);
                    break;
            }
        }

        private void GroupedItemsSourceGroupOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions inside a group are mirrored; other group actions leave the flat list
            // as it is.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }
            
            try
            {
                var newItems = e.NewItems
                    ?.Cast<TicketCommentItemViewModel>()
                    .ToList();
                        
                if (newItems?.Any() != true)
                {
                    return;
                }

                // New items are appended at the end of the flat list, not next to the other items
                // of their group.
                _itemsSource.AddRange(newItems);
            }
            catch (Exception exception)
            {
                _logger.LogDebug(exception, "Couldn't add new items");
            }
        }

        private class CommentViewHolder : RecyclerView.ViewHolder
        {
            private readonly TextView _comment;
            private readonly ConstraintLayout _attachments;

            public CommentViewHolder(View itemView) : base(itemView)
            {
                _comment = itemView.FindViewById<TextView>(Resource.Id.comment);
                _attachments = itemView.FindViewById<ConstraintLayout>(Resource.Id.attachments);
            }

            public void Bind(TicketCommentItemViewModel viewModel)
            {
                _comment.Text = viewModel.Item.Body;
                SetAttachments(viewModel);
            }

            private void SetAttachments(TicketCommentItemViewModel viewModel)
            {
                // Holders are reused, so the previous comment's attachment views are removed
                // before new ones are added.
                _attachments.RemoveAllViews();
                
                // When the comment model lists no attachments, null or empty, the container stays
                // empty.
                if (viewModel.Item.Attachments?.Any() != true)
                {
                    return;
                }
                
                var context = ItemView.Context;
                var attachments = viewModel.Attachments.ToList();
                // Zero marks "no previous view"; used as a constraint target it is
                // ConstraintSet.ParentId, so the first attachment hangs from the container's top.
                var previousAttachmentId = 0;
                
                foreach (var attachment in attachments)
                {
                    // Each view gets a generated id because constraints refer to views by id.
                    var newAttachment = new AttachmentItem(
                        context, 
                        attachment, 
                        viewModel.IsReceived)
                    {
                        Id = View.GenerateViewId()
                    };
                    
                    newAttachment.LayoutParameters = new ConstraintLayout.LayoutParams(
                        ViewGroup.LayoutParams.MatchParent,
                        ViewGroup.LayoutParams.WrapContent)
                    {
                        TopMargin = context.Resources.GetDimensionPixelSize(Resource.Dimension.spacing_small)
                    };
                    
                    _attachments.AddView(newAttachment);
                    SetConstraints(
                        newAttachment,
                        previousAttachmentId,
                        attachments,
                        attachment,
                        viewModel.IsReceived);

                    previousAttachmentId = newAttachment.Id;
                }
            }

            private void SetConstraints(
                AttachmentItem newAttachment,
                int previousAttachmentId,
                IList<AttachmentItemViewModel> attachmentsItems,
                AttachmentItemViewModel attachment,
                bool isReceived)
            {
                // Cloning copies the constraints of every child already in the container, so
                // applying the set keeps the earlier attachments' constraints.
                var set = new ConstraintSet();
                set.Clone(_attachments);
                
                // With three attachments: a1's top goes to the parent's top, a2's top to a1's
                // bottom, a3's top to a2's bottom, and a3's bottom to the parent's bottom.
                set.Connect(
                    newAttachment.Id,
                    ConstraintSet.Top,
                    previousAttachmentId,
                    previousAttachmentId == 0 ? ConstraintSet.Top : ConstraintSet.Bottom);
                
                // Only the last attachment is tied to the container's bottom, which closes the
                // vertical chain.
                if (attachmentsItems.IndexOf(attachment) == attachmentsItems.Count - 1)
                {
                    set.Connect(newAttachment.Id, ConstraintSet.Bottom, 0, ConstraintSet.Bottom);
                }

                set.ApplyTo(_attachments);
            }
        }
    }
}
