/*
 * Builds the admin list models for ribbons and ribbon pictures by reading from the ribbon service
 * and the picture service. For each ribbon, the list model joins the ribbon with its category page
 * and product page parts, which are looked up by ribbon id. For each ribbon picture, the model
 * gets the picture's URL and its pixel size. The size comes from decoding the stored picture bytes
 * with ImageSharp. A picture that is missing is logged as an error, and one that cannot be decoded
 * is skipped quietly; in both cases the size is left unset.
 */
using System.Collections.Generic;
using System.Linq;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;
using ObneRia.Nop.Plugins.ProductRibbons.Services;
using Nop.Core.Domain.Logging;
using Nop.Services.Logging;
using Nop.Services.Media;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Factories
{
    public class ProductRibbonModelFactory : IProductRibbonModelFactory
    {
        private readonly IProductRibbonService _productRibbonService;
        private readonly IPictureService _pictureService;
        private readonly ILogger _logger;

        public ProductRibbonModelFactory(IProductRibbonService productRibbonService,
            IPictureService pictureService,
            ILogger logger)
        {
            this._productRibbonService = productRibbonService;
            this._pictureService = pictureService;
            this._logger = logger;
        }

        /// <summary>
        /// Makes two extra service calls per ribbon, one for each page part, so the cost grows with
        /// the number of ribbons.
        /// </summary>
        public IList<ProductRibbonAdminModel> PrepareListModel()
        {
            return this._productRibbonService.GetAllProductRibbons()
             .Select(pr =>
             {
                 var categoryRibbon = this._productRibbonService.GetCategoryPageRibbonByProductRibbonId(pr.Id).ToModel();
                 var productRibbon = this._productRibbonService.GetProductPageRibbonByProductRibbonId(pr.Id).ToModel();

                 var adminRibbon = new ProductRibbonAdminModel()
                 {
                     Id = pr.Id,
                     RibbonName = pr.Name,
                     CategoryRibbonText = categoryRibbon == null ? string.Empty : categoryRibbon.Text,
                     ProductRibbonText = productRibbon == null ? string.Empty : productRibbon.Text,
                     Priority = pr.Priority,
                     Enabled = pr.Enabled
                 };

                 return adminRibbon;
             })
             .ToList();
        }

        /// <summary>
        /// Sorted by ribbon picture Id, highest first.
        /// </summary>
        public IList<RibbonPictureModel> PrepareRibbonPictureModels()
        {

            var pictureModels = this._productRibbonService.GetAllRibbonPictures()
                .OrderByDescending(rp => rp.Id)
                .Select(ri =>
                {
                    var pictureFromDb = this._productRibbonService.GetRibbonPictureById(ri.PictureId);
                    var ribbonPictureModel = new RibbonPictureModel()
                    {
                        Id = ri.Id,
                        PictureId = ri.PictureId,
                        PictureUrl = this._pictureService.GetPictureUrl(ri.PictureId)
                    };

                    // If the dictionary comes back empty, PictureHeight and PictureWidth keep
                    // their default values.
                    var pictureDimensions = this.GetRibbonPictureDimensions(ri.PictureId);

                    if (pictureDimensions.ContainsKey("height"))
                        ribbonPictureModel.PictureHeight = pictureDimensions["height"];

                    if (pictureDimensions.ContainsKey("width"))
                        ribbonPictureModel.PictureWidth = pictureDimensions["width"];

                    return ribbonPictureModel;
                });

            return pictureModels.ToList();
        }

        /// <summary>
        /// Returns the size as CSS pixel strings; for example, a 120 by 40 image gives {"height":
        /// "40px", "width": "120px"}. When there is no size to report, the dictionary is empty
        /// rather than null.
        /// </summary>
        private Dictionary<string, string> GetRibbonPictureDimensions(int pictureId)
        {
            var picture = this._pictureService.GetPictureById(pictureId);
            IImageFormat format;
            var pictureDimensions = new Dictionary<string, string>();

            if (picture != null)
            {
                var pictureBinary = this._pictureService.LoadPictureBinary(picture);
                // The image is disposed when this block ends. Only its pixel size is kept. Empty or
                // undecodable bytes leave the dictionary empty.
                try
                {
                    using (var image = Image.Load(pictureBinary, out format))
                    {
                        string pictureHeight = image.Height + "px";
                        string pictureWidth = image.Width + "px";

                        pictureDimensions.Add("height", pictureHeight);
                        pictureDimensions.Add("width", pictureWidth);

                        return pictureDimensions;
                    }
                }
                catch
                {
                    return pictureDimensions;
                }
            }
            else
            {
                // Only a missing picture is logged; decoding failures are caught below without a
                // log entry.
                this._logger.InsertLog(LogLevel.Error, "Missing ribbon picture! pictureId = " + pictureId);

                return pictureDimensions;
            }
        }

    }
}
