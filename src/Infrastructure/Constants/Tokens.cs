/*
 * Placeholder tokens in ${...} form that ribbon text can contain. They stand for product quantity,
 * the largest discount as a value or percentage, the old-to-new price difference as a value or
 * percentage, and special-price expiry.
 */
namespace ObneRia.Nop.Plugins.ProductRibbons.Infrastructure.Constants
{
    public class Tokens
    {
        public const string TokenProductQuantity = "${product-quantity}";

        public const string TokenMaxDiscountValue = "${max-discount-value}";

        public const string TokenMaxDiscountPercentage = "${max-discount-percentage}";

        public const string TokenOldPriceNewPriceDiffValue = "${old-price-new-price-difference-value}";

        public const string TokenOldPriceNewPriceDiffPercentage = "${old-price-new-price-difference-percentage}";

        public const string TokenSpecialPriceExpiresIn = "${special-price-expires-in}";
    }
}
