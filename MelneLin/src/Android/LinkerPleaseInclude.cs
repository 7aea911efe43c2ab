/*
 * Touches Firebase singletons and the events, properties and constructors of Android widgets,
 * MvvmCross binding types and .NET notification interfaces, one method per type. Each member is
 * then referenced from compiled code, so a trimming linker, which strips members nothing
 * references, keeps it. The handler bodies only need to compile and name the member; what they
 * would do if run does not matter here.
 */
using AndroidX.RecyclerView.Widget;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Firebase;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Firebase.Perf;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.IoC;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using String = System.String;

namespace MelneLin.Android
{
    public class LinkerPleaseInclude
    {
        /* this is used for command line builds */

        // This is needed for Firebase to work https://github.com/dotnet/maui/issues/5883
        public void IncludeFirebase(Context context)
        {
            // Each singleton is read and the value discarded; the getter reference alone keeps the
            // Firebase types from being trimmed.
            _ = FirebaseApp.Instance;
            // Analytics is the only one of the four that needs a Context, hence the method
            // parameter.
            _ = FirebaseAnalytics.GetInstance(context);
            _ = FirebaseCrashlytics.Instance;
            _ = FirebasePerformance.Instance;
        }
        
        public void Include(Button button)
        {
            // The handler both reads and writes the property, which references its getter and
            // setter as well as the event.
            button.Click += (s, e) => button.Text = button.Text ?? "";
        }

        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += (s, e) => checkBox.Checked = !checkBox.Checked;
        }

        public void Include(Switch @switch)
        {
            @switch.CheckedChange += (s, e) => @switch.Checked = !@switch.Checked;
        }

        public void Include(View view)
        {
            view.Click += (sender, e) => view.ContentDescription = view.ContentDescription ?? "";
        }

        public void Include(TextView text)
        {
            text.AfterTextChanged += (sender, args) => text.Text = text.Text ?? "";
            // Hint is touched outside the handler, which references its getter and setter
            // directly.
            text.Hint = text.Hint ?? "";
        }

        public void Include(CheckedTextView text)
        {
            text.AfterTextChanged += (sender, args) => text.Text = text.Text ?? "";
            text.Hint = text.Hint ?? "";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, e) => cb.Checked = !cb.Checked;
        }

        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) => sb.Progress = sb.Progress + 1;
        }

        public void Include(RadioGroup radioGroup)
        {
            radioGroup.CheckedChange += (sender, args) => radioGroup.Check(args.CheckedId);
        }

        public void Include(RadioButton radioButton)
        {
            radioButton.CheckedChange += (sender, args) => radioButton.Checked = args.IsChecked;
        }

        public void Include(RatingBar ratingBar)
        {
            ratingBar.RatingBarChange += (sender, args) => ratingBar.Rating = 0 + ratingBar.Rating;
        }

        public void Include(Activity act)
        {
            act.Title = act.Title ?? "";
        }

        public void Include(INotifyCollectionChanged changed)
        {
            // The formatted string is discarded; the call references all five properties of the
            // event arguments.
            changed.CollectionChanged += (s, e) => String.Format(
                "{0}{1}{2}{3}{4}",
                e.Action,
                e.NewItems,
                e.NewStartingIndex,
                e.OldItems,
                e.OldStartingIndex);
        }

        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
            {
                // Calling CanExecute and Execute with null references both interface members
                // alongside the CanExecuteChanged event.
                if (command.CanExecute(null))
                    command.Execute(null);
            };
        }

        public void Include(MvxPropertyInjector injector)
        {
            // Assigning to the parameter references the parameterless constructor; the injector
            // passed in is not used.
            injector = new MvxPropertyInjector();
        }

        public void Include(INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (object c, PropertyChangedEventArgs e) => { _ = e.PropertyName; };
        }

        public void Include(MvxTaskBasedBindingContext context)
        {
            // References both Dispose and the parameterless constructor.
            context.Dispose();
            new MvxTaskBasedBindingContext().Dispose();
        }

        public void Include(RecyclerView.ViewHolder vh, MvxRecyclerView list)
        {
            // Empty handlers are enough to reference the Click and LongClick events.
            vh.ItemView.Click += (sender, e) => { };
            vh.ItemView.LongClick += (sender, e) => { };
            // Setting ItemsSource to null references its setter.
            list.ItemsSource = null;
            list.Click += (sender, e) => { };
        }
    }
}
