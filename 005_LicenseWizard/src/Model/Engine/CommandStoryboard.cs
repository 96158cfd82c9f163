/*
 * Attached properties that let an animation Timeline run an ICommand when it completes. Setting
 * Command hooks the timeline's Completed event. At completion the handler reads the current
 * Command and CommandParameter and executes the command if CanExecute allows it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Attached-свойства класса необходимо скопировать в контрол, в котором используется данный класс.
    /// В Xaml-коде объекта системы для активации кода надо указать необходимую команду, к примеру
    ///	<Storyboard
    ///       s:CommandStoryboard.Command="{Binding StoreEditDataEvent}"
    ///       s:CommandStoryboard.CommandParameter="{Binding CommandParameter}">
    /// </summary>
    public class CommandStoryboard
    {
        #region Свойства

        /// <summary>
        /// No change callback is registered for the parameter; the completion handler reads its
        /// value at that moment, so later binding updates are picked up.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(CommandStoryboard), new FrameworkPropertyMetadata(null));

        public static object GetCommandParameter(DependencyObject d)
        {
            return d.GetValue(CommandParameterProperty);
        }
        public static void SetCommandParameter(DependencyObject d, object value)
        {
            d.SetValue(CommandParameterProperty, value);
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(CommandStoryboard), new FrameworkPropertyMetadata(null, OnCommandChanged));

        public static ICommand GetCommand(DependencyObject d)
        {
            return (ICommand)d.GetValue(CommandProperty);
        }
        public static void SetCommand(DependencyObject d, ICommand value)
        {
            d.SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Only unfrozen Timelines get a handler, because a frozen Freezable cannot be changed. A
        /// handler is added on each change of Command, and it uses the command value present at
        /// completion rather than e.NewValue.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d as Timeline is Timeline st && !st.IsFrozen)
            {
                st.Completed += new EventHandler((param0, param1) =>
                    {
                        var command = GetCommand(d);
                        var commandParameter = GetCommandParameter(d);
                        if (command != null && command.CanExecute(commandParameter))
                        {
                            GetCommand(d).Execute(GetCommandParameter(d));
                        }
                    });
            }
        }

        #endregion
    }
}
