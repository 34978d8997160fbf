/*
 * Builds the admin lists for product ribbons: one row per ribbon with its category-page and
 * product-page texts, and one row per ribbon picture with its URL and pixel size. Both list
 * methods load records from the ribbon service, then project each one through an async selector
 * that awaits more service calls for that item. Picture sizes come from a private helper. It loads
 * the stored image bytes, decodes them with SkiaSharp and reports height and width as pixel
 * strings, falling back to "0px".
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Media;
using Nop.Services.Logging;
using Nop.Services.Media;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;
using ObneRia.Nop.Plugins.ProductRibbons.Services;
using SkiaSharp;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Factories
{
    public class ProductRibbonModelFactory : IProductRibbonModelFactory
    {
        #region Fields

        private readonly IProductRibbonService _productRibbonService;
        /// <summary>
        /// Used both for picture URLs and for loading the raw image bytes that are measured.
        /// </summary>
        private readonly IPictureService _pictureService;
        private readonly ILogger _logger;

        #endregion

        #region Constructors

        public ProductRibbonModelFactory(IProductRibbonService productRibbonService,
            IPictureService pictureService,
            ILogger logger)
        {
            this._productRibbonService = productRibbonService;
            this._pictureService = pictureService;
            this._logger = logger;
        }

        #endregion

        /// <summary>
        /// Each ribbon costs two more service calls, one per page type, and ribbons are projected
        /// one after another, so the call count grows with the ribbon count.
        /// </summary>
        public async Task<IList<ProductRibbonAdminModel>> PrepareListModelAsync()
        {
            var productRibbons = (await _productRibbonService.GetAllProductRibbonsAsync()).ToList();

            var model = await productRibbons.SelectAwait(async pr =>
            {
                // A ribbon with no category-page or product-page record gives a null model here,
                // and the initialiser below turns that into an empty text.
                var categoryPageRibbonModel =
                    (await _productRibbonService.GetCategoryPageRibbonByProductRibbonIdAsync(pr.Id))
                    .ToModel();
                var productPageRibbonModel =
                    (await _productRibbonService.GetProductPageRibbonByProductRibbonIdAsync(pr.Id))
                    .ToModel();

                return new ProductRibbonAdminModel
                {
                    Id = pr.Id,
                    RibbonName = pr.Name,
                    CategoryRibbonText = categoryPageRibbonModel == null
                        ? string.Empty
                        : categoryPageRibbonModel.Text,
                    ProductRibbonText = productPageRibbonModel == null
                        ? string.Empty
                        : productPageRibbonModel.Text,
                    Priority = pr.Priority,
                    Enabled = pr.Enabled
                };
            }).ToListAsync();

            return model;
        }

        /// <summary>
        /// Rows come back with the highest Id first.
        /// </summary>
        public async Task<IList<RibbonPictureModel>> PrepareRibbonPictureModelsAsync()
        {
            var ribbonPictures = await _productRibbonService.GetAllRibbonPicturesAsync();

            var model = await ribbonPictures
                .OrderByDescending(rp => rp.Id)
                .SelectAwait(async ri =>
                {
                    var ribbonPictureModel = new RibbonPictureModel
                    {
                        Id = ri.Id,
                        PictureId = ri.PictureId,
                        PictureUrl = await _pictureService.GetPictureUrlAsync(ri.PictureId, 0, true, null,
                            PictureType.Entity)
                    };

                    // Values are strings such as "40px", so a 120 by 40 image gives PictureHeight
                    // "40px" and PictureWidth "120px".
                    var pictureDimensions = await GetRibbonPictureDimensionsAsync(ri.PictureId);

                    if (pictureDimensions.ContainsKey("height"))
                    {
                        ribbonPictureModel.PictureHeight = pictureDimensions["height"];
                    }

                    if (pictureDimensions.ContainsKey("width"))
                    {
                        ribbonPictureModel.PictureWidth = pictureDimensions["width"];
                    }

                    return ribbonPictureModel;
                }).ToListAsync();

            return model;
        }

        #region Utilities

        /// <summary>
        /// Every path returns a dictionary with both a "height" key and a "width" key.
        /// </summary>
        private async Task<Dictionary<string, string>> GetRibbonPictureDimensionsAsync(int pictureId)
        {
            var picture = await _pictureService.GetPictureByIdAsync(pictureId);

            // Returned whenever the size cannot be measured: no record, no bytes, or an exception
            // while loading or decoding.
            var emptyResult = new Dictionary<string, string>
            {
                {"height", "0px"},
                {"width", "0px"}
            };

            if (picture != null)
            {
                try
                {
                    byte[] imageBytes = await _pictureService.LoadPictureBinaryAsync(picture);

                    if (imageBytes != null)
                    {
                        // The bitmap holds native memory and is disposed once both sizes are read.
                        // If decoding yields no bitmap, reading its size throws, and the catch
                        // leaves the 0px result in place.
                        using (SKBitmap decodedImage = SKBitmap.Decode(imageBytes))
                        {
                            var imageHeight = decodedImage.Height + "px";
                            var imageWidth = decodedImage.Width + "px";

                            return new Dictionary<string, string>
                            {
                                {"height", imageHeight},
                                {"width", imageWidth}
                            };
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Only a missing picture record is logged; absent or undecodable bytes just return
                // 0px.
                await _logger.InsertLogAsync(global::Nop.Core.Domain.Logging.LogLevel.Error, "Missing ribbon picture! pictureId = " + pictureId);
            }

            return emptyResult;
        }

        #endregion
    }
}
