using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class ModuleSensorsGroupHeader : StackLayout
    {
		private readonly List<ModuleSensorsViewModel> modules;


		public ModuleSensorsGroupHeader(string groupName, List<ModuleSensorsViewModel> modules)
		{   
			InitializeComponent();
			
            this.modules = modules;
            
            lblModuleName.Text = groupName;
            
            // subscribe to the PropertyChanged events for each module, so we can update the timestamp when it's set
            if (modules != null) 
            {
	            modules.ForEach(m => m.PropertyChanged += Module_PropertyChanged);
            }
            
            UpdateLastTimestamp();
		}
		
		// each time a module is updated with a new timestamp, we need to update ours
        private void Module_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
	        if (sender is ModuleSensorsViewModel && e != null && (e.PropertyName == null || e.PropertyName == "LastUpdateTimestamp"))
	        {
		        UpdateLastTimestamp();
	        }
        }
        
        public void UpdateLastTimestamp()
        {
	        if (modules == null)
	        {
		        lblLastUpdated.Text = "";
		        return;
	        }

	        DateTimeOffset? lastTime = null;
	        DateTimeOffset? dtoffset = null;
	        ModuleSensorsViewModel lastModule = null;
			
            // iterate through the modules' timestamps, and find out which the most recent is
	        foreach (ModuleSensorsViewModel module in modules) 
	        {
		        module.getLastUpdateTimestamp(out dtoffset);
		        if (dtoffset != null && (lastTime == null || ((DateTimeOffset)dtoffset) > (DateTimeOffset)lastTime)) 
		        {
			        lastTime = dtoffset;
			        lastModule = module;
		        }
	        }

            if (lastModule != null)
            {
                // in theory the module stored with lastTime should be the same as lastModule, but we can do it this way just in case
                lblLastUpdated.Text = lastModule.getLastUpdateTimestamp(out dtoffset);
            }
            else
            {
	            lblLastUpdated.Text = "";
            }
	    }
	}
}
