/*
 * Turns the placeholder tokens in a ribbon's text template into values worked out for a given
 * product. The constructor ties each token string to a private method, and GetRibbonTextDataString
 * replaces every occurrence of each token with that method's result. Quantity, discount and
 * old-versus-new price figures come from IProductPriceService, and money amounts are formatted by
 * IPriceFormatter. The special-price token turns the end date of the preferred tier price into a
 * localized count of days, hours, minutes or seconds measured from UTC now.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Helpers;
using Nop.Services.Localization;
using ObneRia.Nop.Conditions.Services;

namespace ObneRia.Nop.Plugins.ProductRibbons.TokenManager
{
    public class ProductRibbonsTokenManager : IProductRibbonsTokenManager
    {
        #region Fields

        private readonly IProductService _productService;
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        private readonly ILocalizationService _localizationService;
        private readonly IPriceFormatter _priceFormatter;
        private readonly IProductPriceService _productPriceService;
        /// <summary>
        /// Maps each literal ${...} token to the method that builds its replacement. Tokens are
        /// matched as exact, case-sensitive substrings.
        /// </summary>
        private readonly IDictionary<string, Func<Product, string>> _productTokensToModelExpressionsDictionary;
        private readonly IDateTimeHelper _dateTimeHelper;

        #endregion

        #region Constructor

        public ProductRibbonsTokenManager(
            IProductService productService,
            IStoreContext storeContext,
            IWorkContext workContext,
            ILocalizationService localizationService,
            IPriceFormatter priceFormatter,
            IProductPriceService productPriceService,
            IDateTimeHelper dateTimeHelper)
        {
            this._localizationService = localizationService;
            this._productService = productService;
            this._storeContext = storeContext;
            this._workContext = workContext;
            this._priceFormatter = priceFormatter;
            this._productPriceService = productPriceService;
            this._dateTimeHelper = dateTimeHelper;

            // There are six tokens here; any token in a template that is not listed stays in the
            // text unchanged.
            this._productTokensToModelExpressionsDictionary = new Dictionary<string, Func<Product, string>>
            {
                { "${product-quantity}", this.GetProductQuantity },
                { "${max-discount-value}", this.GetMaxDiscountValue },
                { "${max-discount-percentage}", this.GetMaxDiscountPercentage },
                { "${old-price-new-price-difference-value}", this.GetOldPriceNewPriceDifferenceValue },
                { "${old-price-new-price-difference-percentage}", this.GetOldPriceNewPriceDifferencePercentage },
                { "${special-price-expires-in}", this.GetSpecialPriceExpiresIn }
            };
        }

        #endregion

        #region Methods

        public string GetRibbonTextDataString(Product product, string ribbonTextTemplateString)
        {
            // A null template comes back as null, and a template with no known tokens comes back
            // as it was. A token's method runs only when that token appears, and only once even if
            // the token repeats. For example, "${product-quantity} left, ${product-quantity}!"
            // becomes "7 left, 7!".
            if (ribbonTextTemplateString != null)
            {
                foreach (var tokenContainer in this._productTokensToModelExpressionsDictionary)
                {
                    if (ribbonTextTemplateString.Contains(tokenContainer.Key))
                    {
                        var replacePropertyValue = tokenContainer.Value.Invoke(product);
                        ribbonTextTemplateString = ribbonTextTemplateString.Replace(tokenContainer.Key, replacePropertyValue);
                    }
                }
            }

            return ribbonTextTemplateString;
        }

        private string GetProductQuantity(Product product)
        {
            var productQuantity = this._productPriceService.GetProductQuantity(product);

            // A quantity of int.MinValue from the price service is shown as 0.
            if (productQuantity == int.MinValue)
            {
                productQuantity = 0;
            }

            return productQuantity.ToString(CultureInfo.InvariantCulture);
        }

        private string GetMaxDiscountValue(Product product)
        {
            var productMaximumDiscount = this._productPriceService.GetMaxDiscountValue(product);

            return this._priceFormatter.FormatPrice(productMaximumDiscount, true, false);
        }

        private string GetMaxDiscountPercentage(Product product)
        {
            // Convert.ToInt32 rounds to the nearest whole number and sends halves to the even
            // neighbour. So 12.5 gives "12%" and 13.5 gives "14%".
            return Convert.ToInt32(this._productPriceService.GetMaxDiscountPercentage(product)) + "%";
        }

        private string GetOldPriceNewPriceDifferenceValue(Product product)
        {
            var productMaximumDiscount = this._productPriceService.GetOldPriceNewPriceDifferenceValue(product);

            return this._priceFormatter.FormatPrice(productMaximumDiscount, true, false);
        }

        private string GetOldPriceNewPriceDifferencePercentage(Product product)
        {
            // This percentage is rounded the same way as the maximum discount percentage, with
            // halves going to the even number.
            return Convert.ToInt32(this._productPriceService.GetOldPriceNewPriceDifferencePercentage(product)) + "%";
        }

        private string GetSpecialPriceExpiresIn(Product product)
        {
            DateTime? specialPriceEndDate = null;
            // Starts from the product's own preferred tier price at quantity 1, for the current
            // customer and store. A missing tier price, or one with no EndDateTimeUtc, leaves the
            // end date null.
            var tierPrice = this._productService.GetPreferredTierPrice(product, this._workContext.CurrentCustomer, this._storeContext.CurrentStore.Id, 1);

            if (tierPrice != null)
            {
                specialPriceEndDate = tierPrice.EndDateTimeUtc;
            }

            // For a grouped product, the end date comes from the first associated product that has
            // a preferred tier price, replacing the parent's date. If no associated product has
            // one, the token becomes empty even when the parent had a tier price.
            if (product.ProductType == ProductType.GroupedProduct)
            {
                var firstAssociatedProductWithTierPrice = this._productService.GetAssociatedProducts(product.Id, this._storeContext.CurrentStore.Id)
                        .FirstOrDefault(ap => this._productService.GetPreferredTierPrice(ap, this._workContext.CurrentCustomer, this._storeContext.CurrentStore.Id, 1) != null);

                if (firstAssociatedProductWithTierPrice != null)
                {
                    // The tier price is looked up again because FirstOrDefault returns only the
                    // matching product, not its price.
                    var associatedProductTierPrice = this._productService.GetPreferredTierPrice(firstAssociatedProductWithTierPrice, this._workContext.CurrentCustomer, this._storeContext.CurrentStore.Id, 1);

                    if (associatedProductTierPrice != null)
                    {
                        specialPriceEndDate = associatedProductTierPrice.EndDateTimeUtc;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }

            // A null end date gives an empty string.
            return this.GetFormattedSpecialPriceExpiresIn(specialPriceEndDate);
        }

        private string GetFormattedSpecialPriceExpiresIn(DateTime? specialPriceEndDate)
        {
            var endTime = string.Empty;

            if (specialPriceEndDate.HasValue)
            {
                // The end date is in UTC, so the current UTC time is subtracted from it.
                var nowUtc = DateTime.UtcNow;

                // Each count is truncated toward zero, and the largest unit with at least one
                // whole step wins. For example, 1 day 5 hours gives 1 with OneDay, 5 hours 30
                // minutes gives 5 with Hours, and 90 seconds gives 1 with OneMinute. An end date
                // already in the past gives negative counts that reach the seconds branch; for
                // example, two hours ago gives -7200 with Seconds.
                var difference = specialPriceEndDate.Value - nowUtc;
                var differenceInDays = (int)difference.TotalDays;
                var differenceInHours = (int)difference.TotalHours;
                var differenceInMinutes = (int)difference.TotalMinutes;
                var differenceInSeconds = (int)difference.TotalSeconds;

                if (differenceInDays < 1)
                {
                    if (differenceInHours < 1)
                    {
                        if (differenceInMinutes < 1)
                        {
                            endTime = this.FormatPrice("Seconds", differenceInSeconds);

                            if (differenceInSeconds == 1)
                            {
                                endTime = this.FormatPrice("OneSecond", differenceInSeconds);
                            }
                        }
                        else
                        {
                            endTime = this.FormatPrice("Minutes", differenceInMinutes);

                            if (differenceInMinutes == 1)
                            {
                                endTime = this.FormatPrice("OneMinute", differenceInMinutes);
                            }
                        }
                    }
                    else
                    {
                        endTime = this.FormatPrice("Hours", differenceInHours);

                        if (differenceInHours == 1)
                        {
                            endTime = this.FormatPrice("OneHour", differenceInHours);
                        }
                    }
                }
                else
                {
                    endTime = this.FormatPrice("Days", differenceInDays);

                    if (differenceInDays == 1)
                    {
                        endTime = this.FormatPrice("OneDay", differenceInDays);
                    }
                }
            }

            return endTime;
        }

        /// <summary>
        /// Formats a count, not a price: the number, a space, then the localized text found under
        /// the SpecialPriceTokenExpiresIn resource name plus the given suffix. For example, 3 and
        /// "Days" give "3 " followed by that resource's text.
        /// </summary>
        private string FormatPrice(string resource, int value)
        {
            var expiresInText = this._localizationService.GetResource("ObneRia.ProductRibbons.Admin.SpecialPriceTokenExpiresIn." + resource);

            return string.Format("{0} {1}", value, expiresInText);
        }

        #endregion
    }
}
