/*
 * Fills a ribbon text template with product-specific values. Each supported token is mapped to its
 * own resolver, and a resolver runs only when its token appears in the template. The resolvers
 * fetch quantities, discounts and price differences from the product price service, and get tier
 * prices from the product service. They format the results as invariant integers, formatted
 * prices, rounded percentages or a localized "time left" phrase.
 */
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using ObneRia.Nop.Conditions.Services;
using ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Linq;

namespace ObneRia.Nop.Plugins.ProductRibbons.TokenManager
{
	public class ProductRibbonsTokenManager : IProductRibbonsTokenManager
	{
		private readonly IProductService _productService;
		private readonly IStoreContext _storeContext;
		private readonly IWorkContext _workContext;
		private readonly ILocalizationService _localizationService;
		private readonly IPriceFormatter _priceFormatter;
		private readonly IProductPriceService _productPriceService;
		/// <summary>
		/// Maps each literal token, including the "${" and "}" delimiters, to the async resolver
		/// that produces its replacement text for a given product.
		/// </summary>
		private readonly IDictionary<string, Func<Product, Task<string>>> _productTokensToModelExpressionsDictionary;

		public ProductRibbonsTokenManager(
			IProductService productService,
			IStoreContext storeContext,
			IWorkContext workContext,
			ILocalizationService localizationService,
			IPriceFormatter priceFormatter,
			IProductPriceService productPriceService)
		{
			_localizationService = localizationService;
			_productService = productService;
			_storeContext = storeContext;
			_workContext = workContext;
			_priceFormatter = priceFormatter;
			_productPriceService = productPriceService;
			_productTokensToModelExpressionsDictionary = new Dictionary<string, Func<Product, Task<string>>>
			{
				{ Tokens.TokenProductQuantity, GetProductQuantityAsync },
				{ Tokens.TokenMaxDiscountValue, GetMaxDiscountValueAsync },
				{ Tokens.TokenMaxDiscountPercentage, GetMaxDiscountPercentageAsync },
				{ Tokens.TokenOldPriceNewPriceDiffValue, GetOldPriceNewPriceDifferenceValueAsync},
				{ Tokens.TokenOldPriceNewPriceDiffPercentage, GetOldPriceNewPriceDifferencePercentageAsync},
				{ Tokens.TokenSpecialPriceExpiresIn, GetSpecialPriceExpiresInAsync}
			};
		}

		/// <summary>
		/// Returns null for a null template. Otherwise, each token found in the template is
		/// resolved once, and every occurrence of it is replaced with the same value.
		/// </summary>
		public async Task<string> GetRibbonTextDataStringAsync(Product product, string ribbonTextTemplateString)
		{
			if (ribbonTextTemplateString != null)
			{
				foreach (var kvpair in _productTokensToModelExpressionsDictionary)
				{
					// This check avoids calling the price and tier-price services for tokens the
					// template does not use.
					if (ribbonTextTemplateString.Contains(kvpair.Key))
					{
						var tokenValue = await kvpair.Value.Invoke(product);
						ribbonTextTemplateString = ribbonTextTemplateString.Replace(kvpair.Key, tokenValue);
					}
				}
			}

			return ribbonTextTemplateString;
		}

		private async Task<string> GetProductQuantityAsync(Product product)
		{
			var productQuantity = await _productPriceService.GetProductQuantityAsync(product);

			// A service result of Int32.MinValue is shown as "0" rather than as that number.
			if (productQuantity == Int32.MinValue)
			{
				productQuantity = 0;
			}

			// Invariant culture keeps the number free of culture-specific group separators.
			return productQuantity.ToString(CultureInfo.InvariantCulture);
		}

		private async Task<string> GetMaxDiscountValueAsync(Product product)
		{
			var maxDiscountValue = await _productPriceService.GetMaxDiscountValueAsync(product);

			return await _priceFormatter.FormatPriceAsync(maxDiscountValue, true, false);
		}

		private async Task<string> GetMaxDiscountPercentageAsync(Product product)
		{
			// Convert.ToInt32 rounds to the nearest integer, with midpoints going to even, so 12.5
			// gives "12%" and 13.5 gives "14%".
			return Convert.ToInt32(await _productPriceService.GetMaxDiscountPercentageAsync(product)) + "%";
		}

		private async Task<string> GetOldPriceNewPriceDifferenceValueAsync(Product product)
		{
			var maxDifferenceValue = await _productPriceService.GetOldPriceNewPriceDifferenceValueAsync(product);

			return await _priceFormatter.FormatPriceAsync(maxDifferenceValue, true, false);
		}

		private async Task<string> GetOldPriceNewPriceDifferencePercentageAsync(Product product)
		{
			return Convert.ToInt32(await _productPriceService.GetOldPriceNewPriceDifferencePercentageAsync(product)) + "%";
		}

		/// <summary>
		/// The end date comes from the preferred tier price for quantity 1, for the current
		/// customer and store. If there is no such tier price, or it has no end date, the result is
		/// an empty string.
		/// </summary>
		private async Task<string> GetSpecialPriceExpiresInAsync(Product product)
		{
			DateTime? productSpecialPriceEndDate = null;

			var currentCustomer = await _workContext.GetCurrentCustomerAsync();
			var currentStore = await _storeContext.GetCurrentStoreAsync();

			var productTierPrice = await _productService.GetPreferredTierPriceAsync(product, currentCustomer, currentStore.Id, 1);
			if (productTierPrice != null)
			{
				productSpecialPriceEndDate = productTierPrice.EndDateTimeUtc;
			}

			//check for associated products
			if (product.ProductType == ProductType.GroupedProduct)
			{
				// The filter already loads each candidate's tier price, and the tier price of the
				// chosen product is loaded again below to read its end date.
				var associatedProduct = await (await _productService
					.GetAssociatedProductsAsync(product.Id, currentStore.Id)).ToAsyncEnumerable()
					.WhereAwait(async ap => await _productService
						.GetPreferredTierPriceAsync(ap, currentCustomer, currentStore.Id, 1) != null).FirstOrDefaultAsync();

				if (associatedProduct != null)
				{
					var productAssociatedProductTierPrice = await _productService.GetPreferredTierPriceAsync(associatedProduct, currentCustomer, currentStore.Id, 1);
					if (productAssociatedProductTierPrice != null)
					{
						productSpecialPriceEndDate = productAssociatedProductTierPrice.EndDateTimeUtc;
					}
				}
				else
				{
					// A grouped product with no associated tier price yields an empty string, even
					// if the grouped product itself had a tier price.
					return string.Empty;
				}
			}

			return await GetFormattedSpecialPriceExpiresInAsync(productSpecialPriceEndDate);
		}

		/// <summary>
		/// Chooses the largest unit in which the remaining time is at least 1, truncating toward
		/// zero. For example, 1.2 days gives 1 day and the "OneDay" resource, while 0.5 days gives
		/// 12 and "Hours". An end date already passed falls through every level to the seconds
		/// branch, with a zero or negative count.
		/// </summary>
		private async Task<string> GetFormattedSpecialPriceExpiresInAsync(DateTime? specialPriceEndDate)
		{
			var specialPriceExpiresIn = string.Empty;

			if (specialPriceEndDate.HasValue)
			{
				// The end date is in UTC, so the current UTC time is subtracted from it.
				TimeSpan timeLeft = specialPriceEndDate.Value - DateTime.UtcNow;

				var days = (int)timeLeft.TotalDays;
				if (days < 1)
				{
					var hours = (int)timeLeft.TotalHours;
					if (hours < 1)
					{
						var minutes = (int)timeLeft.TotalMinutes;
						if (minutes < 1)
						{
							var seconds = (int)timeLeft.TotalSeconds;

							// The plural form is always built first and is then replaced by the
							// singular resource when the count is exactly 1.
							specialPriceExpiresIn = await FormatExpiresInAsync("Seconds", seconds);

							if (seconds == 1)
							{
								specialPriceExpiresIn = await FormatExpiresInAsync("OneSecond", seconds);
							}
						}
						else
						{
							specialPriceExpiresIn = await FormatExpiresInAsync("Minutes", minutes);

							if (minutes == 1)
							{
								specialPriceExpiresIn = await FormatExpiresInAsync("OneMinute", minutes);
							}
						}
					}
					else
					{
						specialPriceExpiresIn = await FormatExpiresInAsync("Hours", hours);

						if (hours == 1)
						{
							specialPriceExpiresIn = await FormatExpiresInAsync("OneHour", hours);
						}
					}
				}
				else
				{
					specialPriceExpiresIn = await FormatExpiresInAsync("Days", days);
					if (days == 1)
					{
						specialPriceExpiresIn = await FormatExpiresInAsync("OneDay", days);
					}
				}
			}

			return specialPriceExpiresIn;
		}

		/// <summary>
		/// Looks up the localized unit word under the SpecialPriceTokenExpiresIn resource prefix
		/// and puts the number before it, for example "3 " followed by the Days resource.
		/// </summary>
		private async Task<string> FormatExpiresInAsync(string resource, int value)
		{
			var localizedUnit = await _localizationService.GetResourceAsync($"ObneRia.ProductRibbons.Admin.SpecialPriceTokenExpiresIn.{resource}");

			return $"{value} {localizedUnit}";
		}
	}
}
