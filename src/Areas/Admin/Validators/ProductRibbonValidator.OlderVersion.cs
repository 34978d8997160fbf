/*
 * Validates the ribbon general information form with FluentValidation and requires a name.
 */
using FluentValidation;
using Nop.Services.Localization;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Validators
{
    public class ProductRibbonValidator : AbstractValidator<ProductRibbonGeneralInformationModel>
    {
        public ProductRibbonValidator(ILocalizationService localizationService)
        {
            // Only null is rejected, so an empty string passes. The error message is resolved
            // once, when the validator is constructed.
            this.RuleFor(x => x.Name)
                .NotNull()
                .WithMessage(localizationService.GetResource("ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.Name.Required"));
        }
    }
}
