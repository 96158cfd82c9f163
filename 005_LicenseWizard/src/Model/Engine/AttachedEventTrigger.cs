/*
 * Interactivity trigger that runs its actions when a routed event named by a string, such as an
 * attached event, is raised. EventName holds a full type name plus an event name, and
 * GetRoutedEvent resolves it by reflection to a public static RoutedEvent field. The handler is
 * added to the element in OnAttached or whenever EventName changes, and it is removed in
 * OnDetaching. When the trigger sits on a Behavior, the behavior's own associated element receives
 * the handler.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interactivity;

namespace LicenseWizard.Model.Engine
{
  public class AttachedEventTrigger : EventTriggerBase<object>
  {
    /// <summary>
    /// Event currently subscribed, or null; OnAttached, OnDetaching and OnEventNameChanged all read
    /// it to know whether a handler is in place.
    /// </summary>
    private RoutedEvent routedEvent;

    public AttachedEventTrigger()
    {
    }

    public AttachedEventTrigger(string eventName) { EventName = eventName; }

    public static readonly DependencyProperty EventNameProperty =
        DependencyProperty.Register("EventName", typeof(string), typeof(AttachedEventTrigger), new FrameworkPropertyMetadata((string)null, OnEventNameChanged));

    protected override void OnAttached()
    {
      base.OnAttached();
      FrameworkElement element = GetFrameworkElement();
      // The routedEvent check skips subscribing again when OnEventNameChanged has already added
      // the handler.
      if (EventName != null && element != null && routedEvent == null)
      {
        routedEvent = GetRoutedEvent(EventName);
        if (routedEvent != null) element.AddHandler(routedEvent, new RoutedEventHandler(RoutedEventHandled));
      }
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();
      FrameworkElement element = GetFrameworkElement();
      // A new delegate for the same method and instance compares equal, so RemoveHandler finds the
      // handler added earlier.
      if (routedEvent != null) element.RemoveHandler(routedEvent, new RoutedEventHandler(RoutedEventHandled));
    }

    public string EventName
    {
      get { return (string)GetValue(EventNameProperty); }
      set { SetValue(EventNameProperty, value); }
    }
    protected override string GetEventName() { return EventName; }

    private static void OnEventNameChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
      AttachedEventTrigger trigger = (AttachedEventTrigger)sender;
      UIElement element = trigger.AssociatedObject as UIElement;

      string oldEventName = (string)args.OldValue;
      // The handler for the old event is removed before the new one is added, so at most one event
      // stays bound.
      if (oldEventName != null && element != null && trigger.routedEvent != null)
      {
        element.RemoveHandler(trigger.routedEvent, new RoutedEventHandler(trigger.RoutedEventHandled));
        trigger.routedEvent = null;
      }

      string newEventName = (string)args.NewValue;
      if (newEventName != null && element != null)
      {
        trigger.routedEvent = GetRoutedEvent(newEventName);
        if (trigger.routedEvent != null)
          element.AddHandler(trigger.routedEvent, new RoutedEventHandler(trigger.RoutedEventHandled));
      }
    }

    /// <summary>
    /// Every raised event runs the trigger's actions through OnEvent.
    /// </summary>
    private void RoutedEventHandled(object sender, RoutedEventArgs e) { OnEvent(e); }
    private FrameworkElement GetFrameworkElement()
    {
      Behavior     behavior = AssociatedObject as Behavior;
      FrameworkElement elem = AssociatedObject as FrameworkElement;
      if (behavior != null) elem = ((IAttachedObject)behavior).AssociatedObject as FrameworkElement;
      return elem;
    }
    private static RoutedEvent GetRoutedEvent(string eventName)
    {
      RoutedEvent eventRaised = null;

      // For names with more than two parts, all but the last part are rejoined as the type name:
      // System.Windows.Controls.Primitives.ButtonBase.Click becomes type
      // System.Windows.Controls.Primitives.ButtonBase and event Click.
      string[] strArr = eventName.Split('.');
      if (2 != strArr.Length)
      {
        string eventClass = string.Empty;
        for (int i = 0; i < strArr.Length - 1; i++)
        {
          if (!string.IsNullOrWhiteSpace(eventClass)) eventClass += ".";
          eventClass += strArr[i];
        }
        strArr[0] = eventClass;
        strArr[1] = strArr[strArr.Length - 1];    
      }

      Type AType = null;
      AppDomain ExecutingFrom = AppDomain.CurrentDomain;
      Assembly[] assemblies = ExecutingFrom.GetAssemblies();
      // The first loaded assembly that defines the full type name wins; a type in an assembly not
      // yet loaded is not found and the result stays null.
      foreach (var assembly in assemblies)
      {
        AType = assembly.GetType(strArr[0]);
        if (AType != null) break;
      }

      if (AType != null)
      {
        // Follows the WPF convention that a routed event named Click is stored in a public static
        // field named ClickEvent.
        FieldInfo f = AType.GetField(strArr[1] + "Event", BindingFlags.Static | BindingFlags.Public);
        object o = f.GetValue(null);
        eventRaised = o as RoutedEvent;
      }

      return eventRaised;
    }

  }

}
