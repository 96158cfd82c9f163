using System;
using System.Linq;
using System.Collections.Generic;
using LanvoNor.Properties;

namespace LanvoNor.ViewModel
{
  internal class MainPanelViewModel : ViewModelBase
  {
    private IEnumerable<Model.Config.ConfigSection> _config;
    private int _selectedSectionIndex;
    private IEnumerable<ToolSectionViewModel> _sections;

    public MainPanelViewModel(IEnumerable<Model.Config.ConfigSection> config)
    {
      _config = config;
      // Sections is built here so its count is known; the favourites section is always appended
      // last, so Count() - 1 is its index. With no config Sections is empty and the index becomes
      // -1.
      _selectedSectionIndex = Settings.Default.StartupOpenFavorites ? Sections.Count() - 1 : 0; // Select last section if favorites should be opened

      // Subscribe to settings change to update favorite section
      Settings.Default.PropertyChanged += Default_PropertyChanged;
    }

    private void Default_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Force to reinstantiage sections
      int oldVal = SelectedSectionIndex;
      // Clearing the cache makes the next Sections read rebuild every view model, including the
      // favourites section, from the current config.
      _sections = null;
      OnPropertyChanged("Sections");
      SelectedSectionIndex = -1; // Set index to -1 before settings it back to old value otherwise it will have the same value and will not cause UI update due to WPF magic
      // The old index is reused as is, which relies on the rebuilt list keeping the same section
      // order.
      SelectedSectionIndex = oldVal;
    }

    public int SelectedSectionIndex
    {
      get { return _selectedSectionIndex; }
      set { _selectedSectionIndex = value; OnPropertyChanged("SelectedSectionIndex"); }
    }

    public IEnumerable<ToolSectionViewModel> Sections // Top level sections
    {
      get
      {
        if (_sections == null)
        {
          List<ToolSectionViewModel> sections = new List<ToolSectionViewModel>();

          if (_config != null)
          {
            // Union removes duplicates by reference equality; every view model here is new, so
            // nothing is dropped and favourites stay last.
            sections.AddRange(_config.Select(configSection => new ToolSectionViewModel // Per tool section and per configuration section
            {
              Name = configSection.Name,
              Utilities = configSection.Utilities.Select(eu => eu.Select(CreateItemViewModel)),
              Auxiliary = configSection.Auxiliary.Select(eu => eu.Select(CreateItemViewModel))
            }).Union(new[] { FavoriteSection })); // Plus favorites common section
          }

          _sections = sections;
        }

        return _sections;
      }
    }

    private static UtilityViewModel CreateItemViewModel(Model.Config.ConfigItem item)
    {
      UtilityViewModel vm = new UtilityViewModel(item);
      return vm;
    }

    /// <summary>
    /// A new view model is built on every read, so each call reflects the current IsFavorite flags
    /// of the config items.
    /// </summary>
    public ToolSectionViewModel FavoriteSection // Section with favorite utilities inside (flat layout)
    {
      get 
      {
        if (_config == null)
        {
          return null;
        }

        // Create and initialize favorite section view model
        var favoriteSection = new FavoriteToolSectionViewModel()
        {
          Utilities = GetFavoriteUtilities(_config, false),
          Auxiliary = GetFavoriteUtilities(_config, true)
        };

        return favoriteSection; 
      }
    }

    /// <summary>
    /// Yields one favourites column per column index up to the widest section. Example: sections
    /// with 2 and 4 columns give 4 favourite columns, the last two filled only from the wider
    /// section.
    /// </summary>
    private static IEnumerable<IEnumerable<UtilityViewModel>> GetFavoriteUtilities(IEnumerable<Model.Config.ConfigSection> config, bool aux)
    {
      int maxrows = 0;
      // Named maxrows, but this counts columns per section, not items.
      foreach (Model.Config.ConfigSection section in config) // Get maximum column size
      {
        int r = aux ? section.Auxiliary.Count() : section.Utilities.Count();
        if (r > maxrows)
        {
          maxrows = r;
        }
      }

      for (int i = 0; i < maxrows; i++) // Per column
      {
        yield return GetFavoriteUtilitiesInColumn(config, i, aux); // Get favorite utilities contained within the specified column
      }
    }

    /// <summary>
    /// Merges column columnIndex of every section into one list, keeping section order; sections
    /// with fewer columns add nothing.
    /// </summary>
    private static IEnumerable<UtilityViewModel> GetFavoriteUtilitiesInColumn(IEnumerable<Model.Config.ConfigSection> config, int columnIndex, bool aux)
    {
      foreach (var section in config) // Per tool section
      {
        int innerColumnIndex = 0;

        // Get the specified array
        var columns = aux ? section.Auxiliary : section.Utilities;

        foreach (var column in columns) // Per column
        {
          if (innerColumnIndex == columnIndex) // If column is the specified one
          {
            foreach (var item in column)
            {
              if (item.IsFavorite)
              {
                yield return CreateItemViewModel(item);
              }
            }
          }

          innerColumnIndex++;
        }
      }
    }

    /// <summary>
    /// Raising Sections only notifies; the cached list is not rebuilt here.
    /// </summary>
    private void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "IsFavorite")
      {
        OnPropertyChanged("Sections");
        OnPropertyChanged("FavoriteSection");
      }
    }
  }
}
