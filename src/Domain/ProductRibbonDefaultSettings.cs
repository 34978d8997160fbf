/*
 * Settings object holding the enable flag, stop flag and priority for ProductRibbon.
 */
using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.ProductRibbons.Domain
{
    public class ProductRibbonDefaultSettings : ISettings
    {
        public bool Enabled { get; set; }

        public bool StopAddingRibbonsAftherThisOneIsAdded { get; set; }

        public int Priority { get; set; }
    }
}
