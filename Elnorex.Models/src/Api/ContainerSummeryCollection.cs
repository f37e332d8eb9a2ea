/*
 * Merges device rows, sensor rows and container records into one ContainerSummery per container
 * guid. Each AppendView overload builds a summary with ContainerSummery.Generate and stores it if
 * its guid is new. If the guid is already present, the new summary is merged into the stored one
 * through Append.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ContainerSummeryCollection
    {
        /// <summary>
        /// Lookups use the input's guid, but entries are stored under the generated summary's
        /// ContainerGuid, so the two must agree for later rows to find the entry.
        /// </summary>
        private readonly Dictionary<Guid, ContainerSummery> containers;
        public ContainerSummeryCollection()
        {
            containers = new Dictionary<Guid, ContainerSummery>();
        }
        public List<ContainerSummery> Containers
        {
            get
            {
                // Builds a new list on each read, so adding to or removing from it leaves the
                // collection unchanged.
                return containers.Values.ToList();
            }
        }
        public void AppendView(ControllerModuleDevice_View view)
        {
            var container = ContainerSummery.Generate(view);
            if (!containers.ContainsKey(view.ContainerGuid))
            {
                containers.Add(container.ContainerGuid, container);
            }
            else
            {
                containers[view.ContainerGuid].Append(container);
            }
        }
        public void AppendView(ControllerModuleSensor_View view)
        {
            var container = ContainerSummery.Generate(view);
            if (!containers.ContainsKey(view.ContainerGuid))
            {
                containers.Add(container.ContainerGuid, container);
            }
            else
            {
                containers[view.ContainerGuid].Append(container);
            }
        }
        public void AppendView(Operational.Container view)
        {
            var container = ContainerSummery.Generate(view);
            if (!containers.ContainsKey(view.Guid))
            {
                containers.Add(container.ContainerGuid, container);
            }
            else
            {
                containers[view.Guid].Append(container);
            }
        }
    }
}
