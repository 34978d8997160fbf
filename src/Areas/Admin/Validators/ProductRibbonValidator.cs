/*
 * Validates a ribbon's general information by requiring Name to be non-null. The failure message
 * is a localized resource looked up through the localization service. An empty string is not null,
 * so it passes this rule.
 */
using FluentValidation;
using Nop.Services.Localization;
using Nop.Web.Framework.Validators;
using ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Models;

namespace ObneRia.Nop.Plugins.ProductRibbons.Areas.Admin.Validators;

public class ProductRibbonValidator : AbstractValidator<ProductRibbonGeneralInformationModel>
{
    public ProductRibbonValidator(ILocalizationService localizationService)
    {
        RuleFor(x => x.Name)
            .NotNull()
            .WithMessageAwait(localizationService.GetResourceAsync(
                    "ObneRia.ProductRibbons.Admin.Settings.ProductRibbon.ProductRibbonGeneralInformation.Name.Required"
                )
            );
    }
}
