/*
 * Groups controller view models under one group key. Items passed to the constructor are copied
 * in, and later adds and removes raise change notices. NullGroupName holds a fixed label text.
 */
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Elnorex.Mobile.Areas.ControllerList.Models
{
    class ControllerGrouping : ObservableCollection<ControllerViewModel>
    {
        public ControllerGroupViewModel Key { get; }

        public ControllerGrouping(
            ControllerGroupViewModel key,
            IEnumerable<ControllerViewModel> items) : base(items)
        {
            Key = key;
        }

        public const string NullGroupName = "(Unassigned)";
    }
}
