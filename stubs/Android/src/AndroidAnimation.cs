// Stand-in for Mono.Android's Android.Animation, Android.Views.Animations, Android.Views.InputMethods
// and Android.Views.Accessibility namespaces as the Android head calls them: an animation started
// runs to its end at once (end values set, end listeners raised); an endlessly repeating one stays
// running until cancelled. The keyboard is a flag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Views;

namespace Android.Animation
{
    public interface ITimeInterpolator : Android.Runtime.IJavaObject { }

    public enum ValueAnimatorRepeatMode { Restart = 1, Reverse = 2 }

    public abstract class Animator : Java.Lang.Object
    {
        private readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();
        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;

        public virtual long Duration { get; set; } = 300;
        public ITimeInterpolator Interpolator { get; set; }
        public bool IsRunning { get; protected set; }
        public Java.Lang.Object Target { get; protected set; }

        public virtual void Start()
        {
            IsRunning = true;
            foreach (var l in _listeners.ToList()) l.OnAnimationStart(this);
            AnimationStart?.Invoke(this, EventArgs.Empty);
            Run();
            if (!EndsByItself) return;
            Finish();
        }

        protected virtual bool EndsByItself => true;
        private protected abstract void Run();

        private void Finish()
        {
            IsRunning = false;
            foreach (var l in _listeners.ToList()) l.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            if (!IsRunning) return;
            foreach (var l in _listeners.ToList()) l.OnAnimationCancel(this);
            AnimationCancel?.Invoke(this, EventArgs.Empty);
            Finish();
        }
        private protected virtual void ApplyEnd() { }

        public interface IAnimatorListener : Android.Runtime.IJavaObject
        {
            void OnAnimationCancel(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationStart(Animator animation);
        }
    }

    /// <summary>Animates numbers: Start reports the final value once to update listeners.</summary>
    public class ValueAnimator : Animator
    {
        public const int Infinite = -1;
        private float[] _floats = new float[0];
        private int[] _ints;
        public event EventHandler<AnimatorUpdateEventArgs> Update;
        private readonly List<IAnimatorUpdateListener> _updateListeners = new List<IAnimatorUpdateListener>();

        public int RepeatCount { get; set; }
        public ValueAnimatorRepeatMode RepeatMode { get; set; } = ValueAnimatorRepeatMode.Restart;
        public Java.Lang.Object AnimatedValue { get; private set; }
        public float AnimatedFraction { get; private set; }
        public void SetFloatValues(params float[] values) => _floats = values;

        protected override bool EndsByItself => RepeatCount != Infinite;

        protected float? FinalFloat => _floats.Length == 0 ? (float?)null : (RepeatMode == ValueAnimatorRepeatMode.Reverse && RepeatCount % 2 == 1 ? _floats[0] : _floats[^1]);

        private protected override void Run()
        {
            if (RepeatCount == Infinite) return;
            ApplyEnd();
        }

        private protected override void ApplyEnd()
        {
            AnimatedFraction = 1f;
            AnimatedValue = _ints != null && _ints.Length > 0 ? new Java.Lang.Integer(_ints[^1]) : FinalFloat is float f ? new Java.Lang.Float(f) : null;
            OnValue();
            foreach (var l in _updateListeners.ToList()) l.OnAnimationUpdate(this);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        private protected virtual void OnValue() { }

        public interface IAnimatorUpdateListener : Android.Runtime.IJavaObject { void OnAnimationUpdate(ValueAnimator animation); }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }
    }

    /// <summary>Sets a named property of its target to the final value ("alpha", "translationY", ...).</summary>
    public sealed class ObjectAnimator : ValueAnimator
    {
        private string _property;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            var a = new ObjectAnimator { _property = propertyName };
            a.Target = target;
            a.SetFloatValues(values);
            return a;
        }
        public new ObjectAnimator SetDuration(long duration) { Duration = duration; return this; }

        private protected override void OnValue()
        {
            // Only a public, writable float property matching the name (any case) is set here;
            // Android's ObjectAnimator calls the matching setter method instead.
            if (Target == null || _property == null || !(FinalFloat is float value)) return;
            var name = char.ToUpperInvariant(_property[0]) + _property.Substring(1);
            var prop = Target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            // A property that is missing, read-only or not a float is skipped without any sign,
            // while Android's ObjectAnimator logs an error when it cannot find a setter.
            if (prop != null && prop.CanWrite && prop.PropertyType == typeof(float)) prop.SetValue(Target, value);
        }
    }

    /// <summary>Plays its animators; each runs to its end at once.</summary>
    public sealed class AnimatorSet : Animator
    {
        private readonly List<Animator> _items = new List<Animator>();
        public void PlayTogether(params Animator[] items) { _items.Clear(); _items.AddRange(items.Where(x => x != null)); }
        private protected override void Run() { foreach (var a in _items) a.Start(); }
        public override void Cancel() { foreach (var a in _items) a.Cancel(); base.Cancel(); }
        public Builder Play(Animator anim) { _items.Add(anim); return new Builder(this); }
        public sealed class Builder : Java.Lang.Object
        {
            private readonly AnimatorSet _set;
            internal Builder(AnimatorSet set) { _set = set; }
        }
    }
}

namespace Android.Views
{
    /// <summary>view.Animate(): the values are set and the end action run when started (at the latest when the device drains the queue).</summary>
    public sealed class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View _view;
        private readonly List<Action> _sets = new List<Action>();
        private Action _start, _end;
        private Android.Animation.Animator.IAnimatorListener _listener;
        private bool _scheduled;

        internal ViewPropertyAnimator(View view) { _view = view; }

        private ViewPropertyAnimator Add(Action set)
        {
            _sets.Add(set);
            if (!_scheduled) { _scheduled = true; _view.Handler.Post(Start); }
            return this;
        }

        public ViewPropertyAnimator Alpha(float value) => Add(() => _view.Alpha = value);
        public ViewPropertyAnimator TranslationX(float value) => Add(() => _view.TranslationX = value);
        public ViewPropertyAnimator TranslationY(float value) => Add(() => _view.TranslationY = value);
        /// <summary>
        /// The duration is ignored, unlike Android, where it sets how long the property change
        /// takes.
        /// </summary>
        public ViewPropertyAnimator SetDuration(long duration) => this;
        /// <summary>
        /// The interpolator is ignored, unlike Android, where it shapes how the values change over
        /// time.
        /// </summary>
        public ViewPropertyAnimator SetInterpolator(Android.Animation.ITimeInterpolator interpolator) => this;
        public ViewPropertyAnimator WithStartAction(Java.Lang.IRunnable runnable) { _start = runnable.Run; return this; }
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { _end = runnable.Run; return this; }

        public void Start()
        {
            if (!_scheduled && _sets.Count == 0 && _start == null && _end == null) return;
            _scheduled = false;
            var sets = _sets.ToList(); _sets.Clear();
            var start = _start; var end = _end; var listener = _listener;
            _start = _end = null; _listener = null;
            start?.Invoke();
            listener?.OnAnimationStart(null);
            foreach (var s in sets) s();
            end?.Invoke();
            listener?.OnAnimationEnd(null);
        }

        /// <summary>Drops what was not started yet.</summary>
        public void Cancel()
        {
            var listener = _listener;
            _sets.Clear(); _start = _end = null; _listener = null; _scheduled = false;
            listener?.OnAnimationCancel(null);
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator { }

    public class BaseInterpolator : Java.Lang.Object, IInterpolator { }
    public class LinearInterpolator : BaseInterpolator { }

    public enum Dimension { RelativeToSelf = 1 }

    /// <summary>A view animation: started, it ends at once (an endless one runs until cleared).</summary>
    public class Animation : Java.Lang.Object
    {
        public const int Infinite = -1;
        private IAnimationListener _listener;
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        public long Duration { get; set; }
        public int RepeatCount { get; set; }
        public bool FillAfter { get; set; }
        public IInterpolator Interpolator { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }
        public void Reset() { HasStarted = HasEnded = false; }

        internal void RunOn(View view)
        {
            HasStarted = true; HasEnded = false;
            _listener?.OnAnimationStart(this);
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            if (RepeatCount == Infinite) return;
            End();
        }

        public void Cancel() { if (HasStarted && !HasEnded) End(); }

        private void End()
        {
            HasEnded = true;
            _listener?.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
        }

        public interface IAnimationListener : Android.Runtime.IJavaObject
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationStart(Animation animation);
        }

        public class AnimationStartEventArgs : EventArgs { public AnimationStartEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
    }
    public class RotateAnimation : Animation
    {
        /// <summary>
        /// All arguments are ignored, so nothing turns, unlike Android's RotateAnimation, which
        /// rotates the view between the two angles around the given pivot.
        /// </summary>
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum ShowFlags { Implicit = 1 }
    [Flags] public enum HideSoftInputFlags { None = 0 }

    /// <summary>The soft keyboard: only whether it is shown.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// The flag is set and true returned on every call here, while Android only asks the input
        /// method to show the keyboard and returns false when the request is not sent.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags) { WindowInsets.ImeVisible = true; view?.RequestFocus(); return true; }
        /// <summary>
        /// The flag is cleared and true returned whatever the window token is, while Android
        /// returns false when that window does not own the keyboard.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.App.IBinder windowToken, HideSoftInputFlags flags) { WindowInsets.ImeVisible = false; return true; }
    }
}

namespace Android.Views.Accessibility
{
    public class AccessibilityNodeInfo : Java.Lang.Object
    {
    }
}
