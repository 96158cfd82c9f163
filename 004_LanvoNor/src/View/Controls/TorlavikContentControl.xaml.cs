/*
 * Overrides the inherited Content property's metadata so that every content change on this control
 * runs through OnContentChanged. The first Border assigned while contentHost is null is only
 * stored as contentHost and is not shown in itemHost. Any later content is wrapped in a new
 * ContentPresenter that becomes the single item of itemHost, and then ContentChanged subscribers
 * receive the old and new values.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanvoNor.View.Controls
{
  /// <summary>
  /// Interaction logic for TorlavikContentControl.xaml
  /// </summary>
  public partial class TorlavikContentControl : ContentControl
  {
    private DependencyPropertyChangedEventHandler contentChanged;

    static TorlavikContentControl()
    {
      ContentProperty.OverrideMetadata(typeof(TorlavikContentControl), new FrameworkPropertyMetadata(OnContentChanged));
    }

    public TorlavikContentControl()
    {
      InitializeComponent();
    }

    private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      TorlavikContentControl cc = d as TorlavikContentControl;

      if (cc != null)
      {
        if (cc.contentHost == null && e.NewValue is Border)
        {
          cc.contentHost = e.NewValue as Border;
          return;
        }

        // Clearing first keeps itemHost at exactly one presenter, holding the current content.
        cc.itemHost.Items.Clear();

        var presenter = new ContentPresenter() { Content = e.NewValue };
        cc.itemHost.Items.Add(presenter);

        // Fire corresponding event
        if (cc.contentChanged != null)
        {
          var evt = new DependencyPropertyChangedEventArgs(ContentProperty, e.OldValue, e.NewValue);
          cc.contentChanged.Invoke(cc, evt);
        }
      }
    }

    public event DependencyPropertyChangedEventHandler ContentChanged
    {
      add { contentChanged += value; }
      remove { contentChanged -= value; }
    }
  }
}
