using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LicenseWizard.View.Helpers
{
    /// <summary>
    /// Binding helpers of the views: re-reading a failed binding, reporting a page's validation
    /// errors to its view model (TrackErrors/HasErrors), and handing a routed event to a command
    /// (Event/Command).
    /// </summary>
    public static class BindingHelper
    {
        /// <summary>
        /// Re-reads the value of a box that holds a validation error when it is enabled or disabled,
        /// so a disabled box keeps no stale error.
        /// </summary>
        public static void UpdateBindingWhenEnabledChanged(FrameworkElement element, DependencyProperty property, DependencyPropertyChangedEventArgs e)
        {
            if (element == null || !Validation.GetHasError(element)) return;
            var be = element.GetBindingExpression(property);
            if (be != null) be.UpdateTarget();
        }

        #region Validation errors of a page

        public static readonly DependencyProperty TrackErrorsProperty = DependencyProperty.RegisterAttached(
            "TrackErrors", typeof(bool), typeof(BindingHelper), new PropertyMetadata(false, OnTrackErrorsChanged));
        public static bool GetTrackErrors(DependencyObject d) { return (bool)d.GetValue(TrackErrorsProperty); }
        public static void SetTrackErrors(DependencyObject d, bool value) { d.SetValue(TrackErrorsProperty, value); }

        public static readonly DependencyProperty HasErrorsProperty = DependencyProperty.RegisterAttached(
            "HasErrors", typeof(bool), typeof(BindingHelper), new PropertyMetadata(false));
        public static bool GetHasErrors(DependencyObject d) { return (bool)d.GetValue(HasErrorsProperty); }
        public static void SetHasErrors(DependencyObject d, bool value) { d.SetValue(HasErrorsProperty, value); }

        private static readonly DependencyProperty ErrorCountProperty = DependencyProperty.RegisterAttached(
            "ErrorCount", typeof(int), typeof(BindingHelper), new PropertyMetadata(0));

        private static void OnTrackErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element != null && (bool)e.NewValue)
                element.AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnValidationError));
        }

        /// <summary>
        /// Counts the bindings in error below the page (their NotifyOnValidationError is set).
        /// </summary>
        private static void OnValidationError(object sender, RoutedEventArgs e)
        {
            var element = (DependencyObject)sender;
            var args = (ValidationErrorEventArgs)e;
            int count = (int)element.GetValue(ErrorCountProperty) + (args.Action == ValidationErrorEventAction.Added ? 1 : -1);
            if (count < 0) count = 0;
            element.SetValue(ErrorCountProperty, count);
            SetHasErrors(element, count > 0);
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        #region Routed event to command

        public static readonly DependencyProperty EventProperty = DependencyProperty.RegisterAttached(
            "Event", typeof(RoutedEvent), typeof(BindingHelper), new PropertyMetadata(null, OnEventChanged));
        public static RoutedEvent GetEvent(DependencyObject d) { return (RoutedEvent)d.GetValue(EventProperty); }
        public static void SetEvent(DependencyObject d, RoutedEvent value) { d.SetValue(EventProperty, value); }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
            "Command", typeof(ICommand), typeof(BindingHelper), new PropertyMetadata(null));
        public static ICommand GetCommand(DependencyObject d) { return (ICommand)d.GetValue(CommandProperty); }
        public static void SetCommand(DependencyObject d, ICommand value) { d.SetValue(CommandProperty, value); }

        private static void OnEventChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element != null && e.NewValue != null)
                element.AddHandler((RoutedEvent)e.NewValue, new RoutedEventHandler(OnEvent));
        }

        /// <summary>
        /// Passes the event arguments to the command, as the pages' Loaded and selection commands
        /// expect.
        /// </summary>
        private static void OnEvent(object sender, RoutedEventArgs e)
        {
            var command = GetCommand((DependencyObject)sender);
            if (command != null && command.CanExecute(e)) command.Execute(e);
        }

        #endregion
    }
}
