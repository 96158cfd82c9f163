/*
 * Wraps a configuration item for display and launching. The constructor copies the item's label,
 * tooltip, path and optional help, and builds normal, disabled and hover images from its icon
 * path. Three lazily created commands each take a UtilityViewModel as parameter: one toggles its
 * favorite flag on the wrapped item, one starts its tool and one opens its help link.
 * CompositeUtilityViewModel groups several configuration items behind the first one's display
 * data, so that a single favorite toggle writes the flag to all of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LanvoNor.Model.Config;
using LanvoNor.ViewModel.Helpers;
using System.Windows;
using System.Diagnostics;

namespace LanvoNor.ViewModel
{
  internal class UtilityViewModel : ViewModelBase
  {
    private ICommand _addToFavoritesCommand;
    private ICommand _openItemCommand;
    private ICommand _openDocumentationCommand;

    public UtilityViewModel(ConfigItem item)
    {
      WrappedItem = item;
      Label = item.Label;
      ToolTip = item.ToolTip;
      Path = item.Path.Path;

      if (item.Help != null)
      {
        HelpLabel = item.Help.Label;
        HelpLink = item.Help.Link;
      }

      // Get icon non-regular (disable, hover)
      string iconpath = System.IO.Path.GetDirectoryName(item.Icon);
      string iconFilename = System.IO.Path.GetFileNameWithoutExtension(item.Icon);
      string iconExt = System.IO.Path.GetExtension(item.Icon);

      // For an icon of Icons/tool.png the three URIs end in Icons/tool.png,
      // Icons/disable/tool_disable.png and Icons/hover/tool_hover.png, so both variants are
      // expected under those subfolders.
      Image = new BitmapImage(new Uri(string.Format("pack://application:,,,/{0}/{1}{2}", iconpath, iconFilename, iconExt), UriKind.Absolute));
      ImageDisable = new BitmapImage(new Uri(string.Format("pack://application:,,,/{0}/disable/{1}_disable{2}", iconpath, iconFilename, iconExt), UriKind.Absolute));
      ImageHover = new BitmapImage(new Uri(string.Format("pack://application:,,,/{0}/hover/{1}_hover{2}", iconpath, iconFilename, iconExt), UriKind.Absolute));
    }

    #region Properties
    public string Label
    {
      get;
      set;
    }

    public string ToolTip
    {
      get;
      set;
    }

    public string Path
    {
      get;
      set;
    }

    /// <summary>
    /// Reads and writes straight through to the wrapped item and raises no change notification
    /// itself; AddToFavorites raises it after toggling.
    /// </summary>
    public bool IsFavorite // Returns favorite property of a wrapped item
    {
      get { return WrappedItem.IsFavorite; }
      set { WrappedItem.IsFavorite = value; } // Sets corresponting wrapped item favorite value
    }

    public ImageSource Image
    {
      get;
      set;
    }

    public string HelpLabel
    {
      get;
      set;
    }

    public string HelpLink
    {
      get;
      set;
    }

    public ImageSource ImageDisable
    {
      get;
      set;
    }

    public ImageSource ImageHover
    {
      get;
      set;
    }
    #endregion

    public ConfigItem WrappedItem
    {
      get;
      private set;
    }

    #region Commands
    public virtual ICommand AddToFavoritesCommand
    {
      // Created once and cached. It acts on the command parameter, which may be a different view
      // model from this one, and cannot execute without a parameter.
      get { return _addToFavoritesCommand ?? (_addToFavoritesCommand = new GenericCommand<UtilityViewModel>((uvm) => AddToFavorites(uvm), (uvm) => (uvm != null))); }
    }

    private void AddToFavorites(UtilityViewModel item)
    {
      item.IsFavorite = !item.IsFavorite;
      item.OnPropertyChanged("IsFavorite");
    }

    public ICommand OpenItemCommand
    {
      get { return _openItemCommand ?? (_openItemCommand = new GenericCommand<UtilityViewModel>((itemVM) => OpenItem(itemVM), (itemVM) => (itemVM != null))); }
    }

    private void OpenItem(UtilityViewModel itemVM)
    {
      // Get actual path for the utility in case it is defined via environment variables
      var path = itemVM.WrappedItem.Path;
      string appToOpen = path.Path;
      string toollink = path.Link;

      // For {ProgramFiles} the braces are trimmed and the variable ProgramFiles is read. A found
      // value replaces the path and clears the link, while an unset variable empties the path, so
      // only the link can be started.
      if (!string.IsNullOrEmpty(appToOpen) && appToOpen.StartsWith("{") && appToOpen.EndsWith("}")) // Check if path is patterned with variables, e.g. {ProgramFiles}
      {
        var appToOpenResolved = Environment.GetEnvironmentVariable(appToOpen.Trim(new char[] { '{', '}' }));
        if (!string.IsNullOrEmpty(appToOpenResolved))
        {
          appToOpen = appToOpenResolved;
          toollink = string.Empty; // Forcefully reset link field in such case. This field should be meaningful only if PATH is used
        }
        else
        {
          appToOpen = string.Empty;
        }
      }

      // Check whether the specified path is valid
      if (!string.IsNullOrEmpty(appToOpen) && !File.Exists(appToOpen) && !Directory.Exists(appToOpen))
      {
        // An empty path skips this check; a non-empty one must name an existing file or directory,
        // or nothing is started.
        MessageBox.Show("Cannot find specified path" + appToOpen);
        return;
      }

      // Decide what must be "started" upon click on item button
      var toStart = string.IsNullOrEmpty(toollink) ? appToOpen : toollink;

      // Perform necessary actions
      var pinfo = new ProcessStartInfo()
      {
        FileName = toStart,
        WorkingDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
        WindowStyle = ProcessWindowStyle.Normal
      };

      // The link, when present, is started instead of the path, with the executable's folder as
      // the working directory.
      var process = new Process() { StartInfo = pinfo };
      process.Start();
    }

    public ICommand OpenDocumentationCommand
    {
      // Can execute only when the parameter has help, so OpenDocumentation can read its link
      // without a null check.
      get { return _openDocumentationCommand ?? (_openDocumentationCommand = new GenericCommand<UtilityViewModel>((itemVM) => OpenDocumentation(itemVM), (itemVM) => (itemVM != null && itemVM.WrappedItem.Help != null))); }
    }

    private void OpenDocumentation(UtilityViewModel itemVM) // Opens documentation item in a default browser
    {
      var help = itemVM.WrappedItem.Help;
      string docLink = help.Link;

      var pinfo = new ProcessStartInfo()
      {
        FileName = docLink,
        WindowStyle = ProcessWindowStyle.Normal
      };

      var process = new Process() { StartInfo = pinfo };
      process.Start();
    }
    #endregion
  }

  internal class CompositeUtilityViewModel : UtilityViewModel
  {
    private ICommand _addToFavoritesCommand;
    private List<ConfigItem> _items = new List<ConfigItem>();

    public CompositeUtilityViewModel(UtilityViewModel initialVM)
      : base(initialVM.WrappedItem)
    {
      // The initial item is both the base's display source and the first member of the group.
      _items.Add(initialVM.WrappedItem);
    }

    public void Add(UtilityViewModel item)
    {
      _items.Add(item.WrappedItem);
    }

    #region Relay properties and commands (methods' names speak for themselves)
    public override ICommand AddToFavoritesCommand
    {
      // Needs its own cache field because the base's field is private; the parameter is typed as a
      // composite view model.
      get { return _addToFavoritesCommand ?? (_addToFavoritesCommand = new GenericCommand<CompositeUtilityViewModel>((itemVM) => AddToFavorites(itemVM), (uvm) => (uvm != null))); }
    }

    private void AddToFavorites(CompositeUtilityViewModel itemVM)
    {
      // Because itemVM is typed as the composite, this uses the composite IsFavorite, which writes
      // every grouped item and raises the notification.
      itemVM.IsFavorite = !itemVM.IsFavorite;
    }

    // Corresponding favorite property
    public bool IsFavorite
    {
      // True only when every grouped item is a favorite. With one of two items marked, this is
      // false, so a toggle marks both.
      get { return _items.All(ci => ci.IsFavorite); }
      set { _items.ForEach(ci => ci.IsFavorite = value); OnPropertyChanged("IsFavorite"); }
    }
    #endregion
  }
}
