/*
 * Favorites section view model with a fixed name and an IsFavorite value that is always true. Its
 * Utilities and Auxiliary getters rebuild a grouped snapshot from the stored column lists on every
 * read. Items that share a label are merged into one composite, and a change of IsFavorite on any
 * composite raises notifications so that bindings read a fresh snapshot.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvoNor.ViewModel
{
    internal class FavoriteToolSectionViewModel : ToolSectionViewModel
    {
        public override string Name
        {
            get
            {
                // The setter does nothing, so this value cannot be changed.
                return "IDS_FAVORITES";
            }
            set
            {
            }
        }
        public override bool IsFavorite
        {
            get
            {
                return true;
            }
        }

        public override IEnumerable<IEnumerable<UtilityViewModel>> Utilities
        {
            get
            {
                // Reading this before a value has been assigned throws, because the snapshot
                // enumerates the stored sequence.
                return GetShapshot(_utilities);
            }
            set
            {
                _utilities=value;
            }
        }
        public override IEnumerable<IEnumerable<UtilityViewModel>> Auxiliary
        {
            get
            {
                return GetShapshot(_auxiliary);
            }
            set
            {
                _auxiliary=value;
            }
        }
        public override bool IsEmpty
        {
            get
            {
                // IsFavorite is always true here, so this equals the base check, which reads
                // Utilities and Auxiliary and therefore builds fresh snapshots each time.
                return IsFavorite&&base.IsEmpty;
            }
        }

        private IEnumerable<IEnumerable<UtilityViewModel>> GetShapshot(IEnumerable<IEnumerable<UtilityViewModel>> lazyLoadArray)
        {
            // A new dictionary is made per call, so items are grouped only within Utilities or
            // only within Auxiliary. E.g. columns [[A,B],[A,C]] give [[A',B'],[C']], where A'
            // wraps both A items and the second column no longer shows A.
            var factory=new Dictionary<string,CompositeUtilityViewModel>();
            var topLevelColumns=new List<List<UtilityViewModel>>();
            
            foreach (IEnumerable<UtilityViewModel> vmList in lazyLoadArray)
            {
                var topLevelColumn=new List<UtilityViewModel>();
                foreach (UtilityViewModel item in vmList)
                {
                    if(factory.ContainsKey(item.Label))
                    {
                        factory[item.Label].Add(item);                          
                    }
                    else
                    {
                        var newVM=new CompositeUtilityViewModel(item);
                        topLevelColumn.Add(newVM);
                        factory.Add(item.Label,newVM);
                        newVM.PropertyChanged+=item_PropertyChanged;
                    }
                }
                topLevelColumns.Add(topLevelColumn);
            }
            return topLevelColumns;
        }

        /// <summary>
        /// Only IsFavorite is forwarded; other property changes on a composite raise nothing here.
        /// </summary>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName=="IsFavorite")
            {
                OnPropertyChanged("Utilities");
                OnPropertyChanged("Auxiliary");
                OnPropertyChanged("IsEmpty");
            }
        }

        private IEnumerable<IEnumerable<UtilityViewModel>> _utilities;
        private IEnumerable<IEnumerable<UtilityViewModel>> _auxiliary;
    }
}
