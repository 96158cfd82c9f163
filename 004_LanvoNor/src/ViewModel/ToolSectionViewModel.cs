/*
 * Base view model for a named section made of utility and auxiliary columns, with an emptiness
 * check worked out from those columns.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanvoNor.ViewModel
{
    internal class ToolSectionViewModel : ViewModelBase
    {
        public virtual string Name
        {
            get;
            set;
        }
        public virtual bool IsFavorite
        {
            get
            {
                return false;
            }
        }
        public virtual IEnumerable<IEnumerable<UtilityViewModel>> Utilities
        {
            get;
            set;
        }
        public virtual IEnumerable<IEnumerable<UtilityViewModel>> Auxiliary
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Gives the section's name as its text form, which is null while Name is unset.
            return Name;
        }

        /// <summary>
        /// Empty means neither group holds an item: each group may be null, have no columns, or
        /// have only empty columns. E.g. Utilities [[],[]] with Auxiliary [[x]] gives false, and
        /// Utilities null with Auxiliary [[]] gives true.
        /// </summary>
        public virtual bool IsEmpty             //Возвращает True, если в утилитах и вспомогательных продуктах нет ни одного элемента. Иначе - false.
        {
            get
            {
                bool isEmptyUtilities=(Utilities==null) || 
                                      !Utilities.Any() || 
                                      Utilities.All(uvmlist=>!uvmlist.Any());

                if (isEmptyUtilities)
                {
                    if((Auxiliary!=null)&&Auxiliary.Any())
                    {
                        return Auxiliary.All(uvmlist=>!uvmlist.Any());
                    }
                    return true;                    
                }
                return false;
            }
        }
    }
}
