/*
 * Parent ribbon that page ribbons point to. It holds an enable flag, name, priority,
 * StopAddingRibbonsAftherThisOneIsAdded flag, optional FromDate/ToDate window and store limiting
 * via IStoreMappingSupported.
 */
using System;
using Nop.Core;
using Nop.Core.Domain.Stores;

namespace ObneRia.Nop.Plugins.ProductRibbons.Domain
{
    public class ProductRibbon : BaseEntity, IStoreMappingSupported
    {
        public bool Enabled { get; set; }

        public string Name { get; set; }

        public bool StopAddingRibbonsAftherThisOneIsAdded { get; set; }

        public int Priority { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public bool LimitedToStores { get; set; }
    }
}
