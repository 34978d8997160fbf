// Stand-in for nopCommerce's Nop.Web.Framework: base controller, form-button filter, the base
// models and grid helpers, the localized display-name attribute, the admin menu plug-in contract, the validator helper and the
// validation filter that runs FluentValidation validators on bound models.
using System.Collections;
using System.ComponentModel;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Web.Framework.Models;

namespace Nop.Web.Framework.Controllers
{
    public abstract class BaseController : Controller
    {
        protected virtual void SuccessNotification(string message, bool persistForTheNextRequest = true) =>
            TempData["SuccessNotification"] = message;

        /// <summary>Keeps the tab posted in "selected-tab-name" open after a redirect.</summary>
        protected virtual void SaveSelectedTabName(string tabName = "", bool persistForTheNextRequest = true)
        {
            if (string.IsNullOrEmpty(tabName) && Request.HasFormContentType)
                tabName = Request.Form["selected-tab-name"];
            if (!string.IsNullOrEmpty(tabName))
                TempData["SelectedTabName"] = tabName;
        }
    }
}

namespace Nop.Web.Framework.Mvc.Filters
{
    /// <summary>Sets a bool action parameter to whether the posted form holds a field of the given name.</summary>
    public class ParameterBasedOnFormNameAttribute(string formKeyName, string actionParameterName) : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var request = context.HttpContext.Request;
            context.ActionArguments[actionParameterName] = request.HasFormContentType
                && request.Form.Keys.Any(key => key.Equals(formKeyName, StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace Nop.Web.Framework.Mvc.ModelBinding
{
    /// <summary>Display name given as a locale resource key.</summary>
    public class NopResourceDisplayNameAttribute(string resourceKey) : DisplayNameAttribute(resourceKey)
    {
        public string ResourceKey { get; } = resourceKey;

        public override string DisplayName =>
            EngineContext.Current.Resolve<ILocalizationService>().GetResourceAsync(ResourceKey).GetAwaiter().GetResult();
    }
}

namespace Nop.Web.Framework.Models
{
    public record BaseNopModel;

    public record BaseNopEntityModel : BaseNopModel
    {
        public virtual int Id { get; set; }
    }

    /// <summary>Grid request: Start and Length rows, echoed Draw.</summary>
    public record BaseSearchModel : BaseNopModel
    {
        public int Page => Start / Math.Max(Length, 1) + 1;
        public int PageSize => Math.Max(Length, 1);
        public string Draw { get; set; }
        public int Start { get; set; }
        public int Length { get; set; } = 10;
    }

    public record BasePagedListModel<T> : BaseNopModel where T : BaseNopModel
    {
        public IEnumerable<T> Data { get; set; }
        public string Draw { get; set; }
        public int RecordsFiltered { get; set; }
        public int RecordsTotal { get; set; }
    }

    public interface ILocalizedModel<TLocalizedModel>
    {
        IList<TLocalizedModel> Locales { get; set; }
    }

    public interface ILocalizedLocaleModel
    {
        int LanguageId { get; set; }
    }
}

namespace Nop.Web.Framework.Models.Extensions
{
    public static class PagedListModelExtensions
    {
        public static TListModel PrepareToGrid<TListModel, TModel, TObject>(this TListModel listModel, BaseSearchModel searchModel,
            IPagedList<TObject> objectList, Func<IEnumerable<TModel>> dataFillFunction)
            where TListModel : BasePagedListModel<TModel> where TModel : BaseNopModel
        {
            listModel.Data = dataFillFunction().ToList();
            listModel.Draw = searchModel.Draw;
            listModel.RecordsTotal = objectList.TotalCount;
            listModel.RecordsFiltered = objectList.TotalCount;
            return listModel;
        }
    }
}

namespace Nop.Web.Framework.Validators
{
    public static class ValidatorExtensions
    {
        public static IRuleBuilderOptions<T, TProperty> WithMessageAwait<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, Task<string> errorMessage) =>
            rule.WithMessage(errorMessage.GetAwaiter().GetResult());
    }

    /// <summary>Runs the registered validator of each bound model, and of the models it holds, into the model state.</summary>
    public class FluentValidationFilter : IActionFilter
    {
        public void OnActionExecuting(ActionExecutingContext context)
        {
            foreach (var argument in context.ActionArguments)
                Validate(context, argument.Value, argument.Key, 0);
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
        }

        private static void Validate(ActionExecutingContext context, object model, string prefix, int depth)
        {
            if (model is null || model is string || model is IEnumerable || model.GetType().IsPrimitive || depth > 2)
                return;
            var validatorType = typeof(IValidator<>).MakeGenericType(model.GetType());
            if (context.HttpContext.RequestServices.GetService(validatorType) is IValidator validator)
            {
                var result = validator.Validate(new ValidationContext<object>(model));
                foreach (var error in result.Errors)
                    context.ModelState.AddModelError(depth == 0 ? error.PropertyName : $"{prefix}.{error.PropertyName}", error.ErrorMessage);
            }
            foreach (var property in model.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.PropertyType.IsClass))
                Validate(context, property.GetValue(model), depth == 0 ? property.Name : $"{prefix}.{property.Name}", depth + 1);
        }
    }
}

namespace Nop.Web.Framework.Mvc.Routing
{
    using Microsoft.AspNetCore.Routing;

    /// <summary>A plug-in's routes, registered by the host at start.</summary>
    public interface IRouteProvider
    {
        void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder);
    }
}

namespace Nop.Web.Framework.Menu
{
    /// <summary>A node of the admin menu: a title, a URL and the nodes below it.</summary>
    public class SiteMapNode
    {
        public string SystemName { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public IList<SiteMapNode> ChildNodes { get; set; } = new List<SiteMapNode>();
    }

    /// <summary>A plug-in that adds its own nodes to the admin menu.</summary>
    public interface IAdminMenuPlugin
    {
        Task ManageSiteMapAsync(SiteMapNode rootNode);
    }
}
