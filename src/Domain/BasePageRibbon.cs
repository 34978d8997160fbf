/*
 * Fields shared by ribbons shown on one kind of page. ProductRibbonId links to the parent
 * ProductRibbon, PictureId is optional, and the string fields hold text, position and style
 * values.
 */
using Nop.Core;
using Nop.Core.Domain.Localization;

namespace ObneRia.Nop.Plugins.ProductRibbons.Domain
{
    public class BasePageRibbon : BaseEntity, ILocalizedEntity
    {
        public int ProductRibbonId { get; set; }

        public int? PictureId { get; set; }

        public bool Enabled { get; set; }

        public string Text { get; set; }

        public string Position { get; set; }

        public string TextStyle { get; set; }

        public string ImageStyle { get; set; }

        public string ContainerStyle { get; set; }
    }
}
