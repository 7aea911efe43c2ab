// Stand-in for AndroidX Activity, Fragment and AppCompat activity (AndroidX.Activity,
// AndroidX.Fragment.App, AndroidX.AppCompat.App) as the Android head calls them: fragment
// transactions really add, replace and remove fragments, run their lifecycle with the host's and
// put their views into the container; dialog fragments show their dialog on the device screen;
// Back goes to the enabled back callbacks, then the fragment back stack, then finishes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace AndroidX.Activity
{
    public abstract class OnBackPressedCallback : Java.Lang.Object
    {
        private OnBackPressedDispatcher _dispatcher;
        protected OnBackPressedCallback(bool enabled) { Enabled = enabled; }
        public bool Enabled { get; set; }
        public abstract void HandleOnBackPressed();
        public void Remove() => _dispatcher?.RemoveCallback(this);
        internal void Attach(OnBackPressedDispatcher d) => _dispatcher = d;
    }

    public sealed class OnBackPressedDispatcher : Java.Lang.Object
    {
        private readonly List<OnBackPressedCallback> _callbacks = new List<OnBackPressedCallback>();
        private readonly Action _fallback;
        internal OnBackPressedDispatcher(Action fallback) { _fallback = fallback; }
        public void AddCallback(OnBackPressedCallback callback) { callback.Attach(this); _callbacks.Add(callback); }
        internal void RemoveCallback(OnBackPressedCallback callback) => _callbacks.Remove(callback);
        public void OnBackPressed()
        {
            var cb = _callbacks.LastOrDefault(c => c.Enabled);
            if (cb != null) cb.HandleOnBackPressed(); else _fallback?.Invoke();
        }
    }

    public class ComponentActivity : Android.App.Activity
    {
        private OnBackPressedDispatcher _dispatcher;
        public OnBackPressedDispatcher OnBackPressedDispatcher => _dispatcher ??= new OnBackPressedDispatcher(BackFallback);
        private protected virtual void BackFallback() => Finish();
        public override void OnBackPressed() => OnBackPressedDispatcher.OnBackPressed();
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        private FragmentManager _fragments;
        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this, null);

        private protected override void BackFallback()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0) SupportFragmentManager.PopBackStackImmediate();
            else Finish();
        }

        private protected override void AfterStart() { SupportFragmentManager.HostStateChanged(FragmentManager.StateStarted); SupportFragmentManager.ExecutePendingTransactions(); }
        private protected override void AfterResume() => SupportFragmentManager.HostStateChanged(FragmentManager.StateResumed);
        private protected override void BeforePause() => SupportFragmentManager.HostStateChanged(FragmentManager.StateStarted);
        private protected override void BeforeStop() => SupportFragmentManager.HostStateChanged(FragmentManager.StateCreated);
        private protected override void BeforeDestroy() => SupportFragmentManager.HostStateChanged(FragmentManager.StateNone);

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            SupportFragmentManager.DispatchConfigurationChanged(newConfig);
        }

        public virtual void OnAttachFragment(Fragment fragment) { }
    }

    /// <summary>A fragment: its manager runs its lifecycle and places its view.</summary>
    public class Fragment : Java.Lang.Object
    {
        private FragmentManager _child;
        internal int State;
        internal bool InLayout;

        public Fragment() { }

        internal int ContentLayoutId { get; }
        public FragmentActivity Activity => Manager?.HostActivity;
        public Context Context => Activity;
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        internal FragmentManager Manager { get; set; }
        public FragmentManager ChildFragmentManager => _child ??= new FragmentManager(Manager?.HostActivity, this);
        internal FragmentManager ChildManagerIfAny => _child;
        public bool IsAdded => Manager != null && State > FragmentManager.StateNone;
        public bool IsHidden { get; internal set; }
        public bool IsDetached { get; internal set; }
        public bool IsRemoving { get; internal set; }
        public Resources Resources => RequireContext().Resources;
        public LayoutInflater LayoutInflater => LayoutInflater.FromContext(RequireContext());

        /// <summary>
        /// Without a host activity this falls back to the application context, unlike AndroidX,
        /// where RequireContext throws IllegalStateException when the fragment is not attached to a
        /// context.
        /// </summary>
        public Context RequireContext() => Context ?? Android.App.Application.Context;

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            => ContentLayoutId != 0 ? inflater.Inflate(ContentLayoutId, container, false) : null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        private protected virtual void AfterCreate() { }
        private protected virtual View MakeView(LayoutInflater inflater, ViewGroup container) => OnCreateView(inflater, container, null);
        private protected virtual void AfterViewCreated(View view) { }
        private protected virtual void AfterStart() { }
        private protected virtual void BeforeStop() { }
        private protected virtual void BeforeDestroyView() { }

        internal void RunCreate() { OnCreate(null); AfterCreate(); }
        internal View RunMakeView(LayoutInflater inflater, ViewGroup container) => MakeView(inflater, container);
        internal void RunAfterViewCreated(View view) => AfterViewCreated(view);
        internal void RunAfterStart() => AfterStart();
        internal void RunBeforeStop() => BeforeStop();
        internal void RunBeforeDestroyView() => BeforeDestroyView();

        public override string ToString() => GetType().Name + (Tag != null ? "{" + Tag + "}" : string.Empty);
    }

    /// <summary>A dialog fragment: its dialog is made by OnCreateDialog, holds its view and is shown while it is started.</summary>
    public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
    {
        public const int StyleNormal = 0;
        private bool _cancelable = true;
        private bool _dismissed;

        public DialogFragment() { }

        public Dialog Dialog { get; private set; }
        public int Theme { get; private set; }
        public int Style { get; private set; }
        public bool ShowsDialog { get; set; } = true;
        public bool Cancelable { get => _cancelable; set { _cancelable = value; Dialog?.SetCancelable(value); } }

        public void SetStyle(int style, int theme) { Style = style; Theme = theme; }
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext(), Theme);
        public virtual void OnDismiss(IDialogInterface dialog) { if (!_dismissed) DismissInternal(); }
        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void Show(FragmentManager manager, string tag) { _dismissed = false; manager.BeginTransaction().Add(this, tag).Commit(); }
        public void DismissAllowingStateLoss() => DismissInternal();

        private void DismissInternal()
        {
            if (_dismissed) return;
            _dismissed = true;
            if (Dialog != null && Dialog.IsShowing) Dialog.Dismiss();
            if (Manager != null && IsAdded) Manager.BeginTransaction().Remove(this).CommitNow();
        }

        private protected override void AfterCreate()
        {
            if (!ShowsDialog) return;
            Dialog = OnCreateDialog(null);
            if (Dialog == null) return;
            Dialog.OwnerFragment = this;
            Dialog.SetCancelable(_cancelable);
            Dialog.AddDismissListener(this);
            Dialog.SetOnCancelListener(this);
        }

        private protected override View MakeView(LayoutInflater inflater, ViewGroup container)
            => OnCreateView(Dialog != null ? LayoutInflater.FromContext(Dialog.Context) : inflater, null, null);

        private protected override void AfterViewCreated(View view)
        {
            if (Dialog != null && view != null && view.Parent == null) Dialog.SetContentView(view);
        }

        private protected override void AfterStart() { if (Dialog != null && !_dismissed) Dialog.Show(); }
        private protected override void BeforeDestroyView()
        {
            if (Dialog != null && Dialog.IsShowing) { _dismissed = true; Dialog.Dismiss(); }
        }
    }

    public interface IFragmentOnBackStackChangedListener : Android.Runtime.IJavaObject { void OnBackStackChanged(); }

    public class BackStackEntry : Java.Lang.Object
    {
        internal BackStackEntry(string name, FragmentTransaction t) { Name = name; Transaction = t; }
        public string Name { get; }
        public int Id => Transaction.Number;
        internal FragmentTransaction Transaction { get; }
    }

    /// <summary>Keeps the fragments of an activity (or of a parent fragment) and runs their transactions.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        internal const int StateNone = 0, StateCreated = 1, StateStarted = 2, StateResumed = 3;

        private readonly List<Fragment> _fragments = new List<Fragment>();
        private readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
        private readonly List<BackStackEntry> _backStack = new List<BackStackEntry>();
        private readonly List<IFragmentOnBackStackChangedListener> _listeners = new List<IFragmentOnBackStackChangedListener>();
        private int _hostState = StateCreated;
        private bool _executing;
        internal int NextNumber;

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            HostActivity = activity;
            ParentFragment = parent;
            if (parent != null) _hostState = Math.Min(parent.State, StateResumed);
        }

        internal FragmentActivity HostActivity { get; }
        internal Fragment ParentFragment { get; }

        public IList<Fragment> Fragments => _fragments.ToList();
        public int BackStackEntryCount => _backStack.Count;
        /// <summary>
        /// This stub always gives false, unlike AndroidX, which returns true once the host has
        /// saved its state (after OnSaveInstanceState and before it resumes again).
        /// </summary>
        public bool IsStateSaved => false;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        /// <summary>
        /// When no fragment in this manager has the id, this stub also searches each child fragment
        /// manager, which goes beyond AndroidX, whose FindFragmentById looks only at this manager's
        /// own fragments.
        /// </summary>
        public Fragment FindFragmentById(int id)
            => _fragments.LastOrDefault(f => f.Id == id) ?? _fragments.Select(f => f.ChildManagerIfAny?.FindFragmentById(id)).FirstOrDefault(f => f != null);

        internal void Enqueue(FragmentTransaction t)
        {
            _pending.Add(t);
            new Handler().Post(() => ExecutePendingTransactions());
        }

        public bool ExecutePendingTransactions()
        {
            if (_executing || _hostState == StateNone && HostActivity?.IsDestroyed == true) return false;
            var any = false;
            while (_pending.Count > 0)
            {
                var t = _pending[0];
                _pending.RemoveAt(0);
                t.PrepareOnce();
                Execute(t, reverse: false);
                any = true;
            }
            return any;
        }

        internal void Execute(FragmentTransaction t, bool reverse)
        {
            _executing = true;
            try
            {
                var ops = reverse ? Enumerable.Reverse(t.Ops).ToList() : t.Ops.ToList();
                foreach (var op in ops)
                {
                    var kind = op.Kind;
                    if (reverse) kind = kind switch { OpKind.Add => OpKind.Remove, OpKind.Remove => OpKind.Add, OpKind.Hide => OpKind.Show, OpKind.Show => OpKind.Hide, OpKind.Detach => OpKind.Attach, OpKind.Attach => OpKind.Detach, _ => kind };
                    switch (kind)
                    {
                        case OpKind.Add: AddFragment(op.Fragment, op.ContainerId, op.Tag); break;
                        case OpKind.Remove: RemoveFragment(op.Fragment); break;
                        case OpKind.Hide: SetHidden(op.Fragment, true); break;
                        case OpKind.Show: SetHidden(op.Fragment, false); break;
                        case OpKind.Detach: op.Fragment.IsDetached = true; DestroyView(op.Fragment); break;
                        case OpKind.Attach: op.Fragment.IsDetached = false; if (_hostState >= StateCreated) CreateView(op.Fragment); Raise(op.Fragment, _hostState); break;
                    }
                }
                if (!reverse && t.AddToBack)
                {
                    _backStack.Add(new BackStackEntry(t.BackStackName, t));
                    foreach (var l in _listeners.ToList()) l.OnBackStackChanged();
                }
            }
            finally { _executing = false; }
        }

        internal void ExpandReplace(FragmentTransaction t, FragmentTransaction.Op op)
        {
            foreach (var f in _fragments.Where(f => f.Id == op.ContainerId && f != op.Fragment).ToList())
                t.Ops.Insert(t.Ops.IndexOf(op), new FragmentTransaction.Op(OpKind.Remove, f, 0, null));
            op.Kind = OpKind.Add;
        }

        private void AddFragment(Fragment f, int containerId, string tag)
        {
            if (_fragments.Contains(f)) return;
            f.Manager = this;
            f.Id = containerId;
            if (tag != null) f.Tag = tag;
            f.IsRemoving = false;
            _fragments.Add(f);
            f.OnAttach(HostActivity ?? Android.App.Application.Context);
            HostActivity?.OnAttachFragment(f);
            f.State = StateCreated;
            f.RunCreate();
            CreateView(f);
            Raise(f, _hostState);
        }

        /// <summary>Adds a fragment named by a layout's &lt;fragment&gt; into its placeholder at once.</summary>
        internal void AddFromLayout(ViewGroup container, Fragment f, string tag)
        {
            f.InLayout = true;
            f.Manager = this;
            f.Id = container.Id;
            f.Tag = tag;
            _fragments.Add(f);
            f.OnAttach(HostActivity ?? Android.App.Application.Context);
            f.State = StateCreated;
            f.RunCreate();
            var view = f.RunMakeView(LayoutInflater.FromContext(HostActivity), container);
            if (view != null)
            {
                f.View = view;
                if (view.Parent == null) container.AddView(view);
                f.OnViewCreated(view, null);
                f.RunAfterViewCreated(view);
                f.OnActivityCreated(null);
                f.OnViewStateRestored(null);
            }
            new Handler().Post(() => Raise(f, _hostState));
        }

        private ViewGroup FindContainer(int id)
        {
            if (id == 0) return null;
            var root = ParentFragment != null ? ParentFragment.View : HostActivity?.Window.DecorView;
            return root?.FindViewById(id) as ViewGroup;
        }

        private void CreateView(Fragment f)
        {
            if (f.View != null || f.IsDetached) return;
            var container = FindContainer(f.Id);
            var inflater = LayoutInflater.FromContext(HostActivity ?? Android.App.Application.Context);
            var view = f.RunMakeView(inflater, container);
            f.View = view;
            if (view != null)
            {
                if (container != null && view.Parent == null) container.AddView(view);
                if (f.IsHidden) view.Visibility = ViewStates.Gone;
            }
            if (view != null) f.OnViewCreated(view, null);
            f.RunAfterViewCreated(view);
            f.OnActivityCreated(null);
            f.OnViewStateRestored(null);
        }

        private void DestroyView(Fragment f)
        {
            if (f.View == null && !(f is DialogFragment)) return;
            f.RunBeforeDestroyView();
            f.OnDestroyView();
            (f.View?.Parent as ViewGroup)?.RemoveView(f.View);
            f.View = null;
        }

        private void Raise(Fragment f, int target)
        {
            if (f.IsDetached) target = Math.Min(target, StateCreated);
            while (f.State < target && _fragments.Contains(f))
            {
                f.State++;
                if (f.State == StateStarted) { f.OnStart(); f.RunAfterStart(); }
                else if (f.State == StateResumed) f.OnResume();
                f.ChildManagerIfAny?.HostStateChanged(f.State);
            }
            while (f.State > Math.Max(target, StateCreated))
            {
                if (f.State == StateResumed) f.OnPause();
                else if (f.State == StateStarted) { f.RunBeforeStop(); f.OnStop(); }
                f.State--;
                f.ChildManagerIfAny?.HostStateChanged(f.State);
            }
        }

        private void RemoveFragment(Fragment f)
        {
            if (!_fragments.Contains(f)) return;
            f.IsRemoving = true;
            Raise(f, StateCreated);
            f.ChildManagerIfAny?.HostStateChanged(StateNone);
            DestroyView(f);
            f.OnDestroy();
            f.OnDetach();
            f.State = StateNone;
            _fragments.Remove(f);
        }

        private void SetHidden(Fragment f, bool hidden)
        {
            if (f.IsHidden == hidden) return;
            f.IsHidden = hidden;
            if (f.View != null) f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            f.OnHiddenChanged(hidden);
        }

        internal void HostStateChanged(int state)
        {
            _hostState = state;
            if (state == StateNone)
            {
                foreach (var f in _fragments.ToList()) RemoveFragment(f);
                return;
            }
            foreach (var f in _fragments.ToList()) Raise(f, state);
        }

        internal void DispatchConfigurationChanged(Configuration config)
        {
            foreach (var f in _fragments.ToList()) { f.OnConfigurationChanged(config); f.ChildManagerIfAny?.DispatchConfigurationChanged(config); }
        }

        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (_backStack.Count == 0) return false;
            var e = _backStack[^1];
            _backStack.RemoveAt(_backStack.Count - 1);
            Execute(e.Transaction, reverse: true);
            foreach (var l in _listeners.ToList()) l.OnBackStackChanged();
            return true;
        }

        internal enum OpKind { Add, Replace, Remove, Hide, Show, Detach, Attach }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        internal readonly List<Op> Ops = new List<Op>();
        internal string BackStackName;
        internal bool AddToBack;
        internal int Number;
        private bool _committed;

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        internal sealed class Op
        {
            public Op(FragmentManager.OpKind kind, Fragment fragment, int containerId, string tag) { Kind = kind; Fragment = fragment; ContainerId = containerId; Tag = tag; }
            public FragmentManager.OpKind Kind;
            public Fragment Fragment;
            public int ContainerId;
            public string Tag;
        }

        private FragmentTransaction AddOp(FragmentManager.OpKind kind, Fragment f, int containerId = 0, string tag = null) { Ops.Add(new Op(kind, f, containerId, tag)); return this; }

        public FragmentTransaction Add(Fragment fragment, string tag) => AddOp(FragmentManager.OpKind.Add, fragment, 0, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => AddOp(FragmentManager.OpKind.Add, fragment, containerViewId);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => AddOp(FragmentManager.OpKind.Add, fragment, containerViewId, tag);
        public FragmentTransaction Remove(Fragment fragment) => AddOp(FragmentManager.OpKind.Remove, fragment);

        private void Prepare()
        {
            foreach (var op in Ops.Where(o => o.Kind == FragmentManager.OpKind.Replace).ToList()) _manager.ExpandReplace(this, op);
        }

        private bool _prepared;
        internal void PrepareOnce() { if (_prepared) return; _prepared = true; Prepare(); }

        /// <summary>
        /// A second call returns the same number here, unlike AndroidX, which throws
        /// IllegalStateException when a transaction is committed twice. AndroidX also returns a
        /// back stack entry id only when the transaction was added to the back stack, and a
        /// negative number otherwise, while this stub always returns a positive running number from
        /// the manager.
        /// </summary>
        public int Commit()
        {
            if (_committed) return Number;
            _committed = true;
            Number = ++_manager.NextNumber;
            _manager.Enqueue(this);
            return Number;
        }

        public int CommitAllowingStateLoss() => Commit();

        /// <summary>
        /// A second call does nothing here, unlike AndroidX, which throws IllegalStateException
        /// when a transaction that was already committed is committed again.
        /// </summary>
        public void CommitNow()
        {
            if (_committed) return;
            _committed = true;
            Number = ++_manager.NextNumber;
            PrepareOnce();
            _manager.Execute(this, reverse: false);
        }
    }

}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }
        private int ContentLayoutId { get; }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (ContentLayoutId != 0) SetContentView(ContentLayoutId);
        }
    }

    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public override Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(RequireContext(), Theme);
    }
}
