/*
 * Stores and reads product ribbons, together with their optional category-page and product-page
 * settings rows and their ribbon pictures. The settings rows are linked to a ribbon only by
 * ProductRibbonId, so they are inserted after the ribbon and deleted before it. Entity events are
 * published for the ribbon and picture writes. Picture lookups by id are cached, and every picture
 * insert or delete clears that cache by prefix. Available ribbons are filtered by enabled flag and
 * an inclusive date window, using either store time or UTC, and are returned in priority order.
 */
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Events;
using Nop.Data;
using Nop.Services.Configuration;
using ObneRia.Nop.Plugins.ProductRibbons.Domain;
using ObneRia.Nop.Scheduling.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.ProductRibbons.Services
{
	public class ProductRibbonService : IProductRibbonService
	{
		#region Constants
		/// <summary>
		/// The per-id picture key below starts with this prefix, so removing by the prefix drops
		/// every cached picture.
		/// </summary>
		private const string RIBBONPICTURES_PATTERN_KEY = "Nop.ribbonpictures.";
		/// <summary>
		/// The {0} placeholder is filled with the picture id when the key is prepared for the
		/// default cache.
		/// </summary>
		private static CacheKey RIBBONPICTURES_BY_ID_KEY => new CacheKey("Nop.ribbonpictures.id-{0}");
		#endregion

		private readonly IRepository<ProductRibbon> _productRibbonRepository;
		private readonly IRepository<CategoryPageRibbon> _categoryPageRibbonRepository;
		private readonly IRepository<ProductPageRibbon> _productPageRibbonRepository;
		private readonly IRepository<RibbonPicture> _ribbonPictureRepository;
		private readonly IStaticCacheManager _cacheManager;
		private readonly IEventPublisher _eventPublisher;
		private readonly ICurrentStoreDateTimeHelper _currentStoreDateTimeHelper;
		private readonly ISettingService _settingService;
		public ProductRibbonService(
			IRepository<ProductRibbon> productRibbonRepository,
			IRepository<CategoryPageRibbon> categoryPageRibbonRepository,
			IRepository<ProductPageRibbon> productPageRibbonRepository,
			IRepository<RibbonPicture> ribbonPictureRepository,
			IStaticCacheManager cacheManager,
			IEventPublisher eventPublisher,
			ICurrentStoreDateTimeHelper currentStoreDateTimeHelper,
			ISettingService settingService)
		{
			_productRibbonRepository = productRibbonRepository;
			_categoryPageRibbonRepository = categoryPageRibbonRepository;
			_productPageRibbonRepository = productPageRibbonRepository;
			_ribbonPictureRepository = ribbonPictureRepository;
			_cacheManager = cacheManager;
			_eventPublisher = eventPublisher;
			_currentStoreDateTimeHelper = currentStoreDateTimeHelper;
			_settingService = settingService;
		}

		/// <summary>
		/// The ribbon is inserted first so that its generated Id can be copied into the optional
		/// settings rows. Only the ribbon's inserted event is published, not events for the
		/// settings rows.
		/// </summary>
		public async Task InsertProductRibbonAsync(ProductRibbon productRibbon, CategoryPageRibbon categoryPageRibbon, ProductPageRibbon productPageRibbon)
		{
			if (productRibbon is null)
			{
				throw new ArgumentNullException(nameof(productRibbon));
			}

			await _productRibbonRepository.InsertAsync(productRibbon);

			if (categoryPageRibbon is not null)
			{
				categoryPageRibbon.ProductRibbonId = productRibbon.Id;
				await _categoryPageRibbonRepository.InsertAsync(categoryPageRibbon);
			}

			if (productPageRibbon is not null)
			{
				productPageRibbon.ProductRibbonId = productRibbon.Id;
				await _productPageRibbonRepository.InsertAsync(productPageRibbon);
			}

			await _eventPublisher.EntityInsertedAsync(productRibbon);
		}

		/// <summary>
		/// The settings rows are updated as passed in, and their ProductRibbonId is not set here,
		/// so it must already point to this ribbon.
		/// </summary>
		public async Task UpdateProductRibbonAsync(ProductRibbon productRibbon, CategoryPageRibbon categoryPageRibbon, ProductPageRibbon productPageRibbon)
		{
			if (productRibbon is null)
			{
				throw new ArgumentNullException(nameof(productRibbon));
			}

			await _productRibbonRepository.UpdateAsync(productRibbon);

			if (categoryPageRibbon is not null)
			{
				await _categoryPageRibbonRepository.UpdateAsync(categoryPageRibbon);
			}

			if (productPageRibbon is not null)
			{
				await _productPageRibbonRepository.UpdateAsync(productPageRibbon);
			}

			await _eventPublisher.EntityUpdatedAsync(productRibbon);
		}

		public async Task UpdateProductRibbonAsync(ProductRibbon productRibbon)
		{
			if (productRibbon is null)
			{
				throw new ArgumentNullException(nameof(productRibbon));
			}

			await _productRibbonRepository.UpdateAsync(productRibbon);

			await _eventPublisher.EntityUpdatedAsync(productRibbon);
		}

		public async Task DeleteProductRibbonAsync(ProductRibbon productRibbon)
		{
			if (productRibbon is null)
			{
				throw new ArgumentNullException(nameof(productRibbon));
			}

			// Only the first settings row per page type is found and deleted, and this query runs
			// synchronously.
			var productPageRibbon = _productPageRibbonRepository.Table.FirstOrDefault(x => x.ProductRibbonId == productRibbon.Id);
			if (productPageRibbon is not null)
			{
				await _productPageRibbonRepository.DeleteAsync(productPageRibbon);
				await _eventPublisher.EntityDeletedAsync(productPageRibbon);
			}

			var categoryPageRibbon = _categoryPageRibbonRepository.Table.FirstOrDefault(x => x.ProductRibbonId == productRibbon.Id);
			if (categoryPageRibbon is not null)
			{
				await _categoryPageRibbonRepository.DeleteAsync(categoryPageRibbon);
				await _eventPublisher.EntityDeletedAsync(categoryPageRibbon);
			}

			// The ribbon row is deleted last, after its linked settings rows.
			await _productRibbonRepository.DeleteAsync(productRibbon);
			await _eventPublisher.EntityDeletedAsync(productRibbon);
		}

		public async Task<List<ProductRibbon>> GetAllProductRibbonsAsync()
		{
			// Returns every ribbon, with no enabled, date or priority filtering.
			return await _productRibbonRepository.Table.Select(pr => pr).ToListAsync();
		}

		public async Task<List<ProductRibbon>> GetAllAvailableProductRibbonsAsync()
		{
			// When this setting is true, the date window is checked against the current store
			// time, and otherwise against UTC.
			var useStoreTimeZone = await _settingService.GetSettingByKeyAsync<bool>("ObneRia.Scheduling.UseStoreTimeZone");

			var currentTime = useStoreTimeZone
				? _currentStoreDateTimeHelper.CurrentStoreTimeNow()
				: DateTime.UtcNow;

			// A missing FromDate or ToDate leaves that side of the window open, and both bounds
			// are inclusive. A ribbon with FromDate 10:00 is therefore included at exactly 10:00.
			// Results are in ascending Priority order.
			return await _productRibbonRepository.Table
				.Where(pr => pr.Enabled &&
							 (!pr.FromDate.HasValue || pr.FromDate.Value <= currentTime) &&
							 (!pr.ToDate.HasValue || pr.ToDate.Value >= currentTime))
				.OrderBy(pr => pr.Priority)
				.ToListAsync();
		}

		public async Task<ProductRibbon> GetProductRibbonByIdAsync(int productRibbonId)
		{
			return await _productRibbonRepository.GetByIdAsync(productRibbonId);
		}

		public async Task<CategoryPageRibbon> GetCategoryPageRibbonByProductRibbonIdAsync(int productRibbonId)
		{
			// Returns null when the ribbon has no category-page settings row.
			return await _categoryPageRibbonRepository.Table.Where(cpr => cpr.ProductRibbonId == productRibbonId).FirstOrDefaultAsync();
		}

		public async Task<ProductPageRibbon> GetProductPageRibbonByProductRibbonIdAsync(int productRibbonId)
		{
			return await _productPageRibbonRepository.Table.Where(ppr => ppr.ProductRibbonId == productRibbonId).FirstOrDefaultAsync();
		}

		public async Task InsertRibbonPictureAsync(RibbonPicture ribbonPicture)
		{
			if (ribbonPicture == null)
			{
				throw new ArgumentNullException(nameof(ribbonPicture));
			}

			await _ribbonPictureRepository.InsertAsync(ribbonPicture);

			await _eventPublisher.EntityInsertedAsync(ribbonPicture);

			// Clearing the cache after the insert means later lookups by id read from the
			// repository again.
			await _cacheManager.RemoveByPrefixAsync(RIBBONPICTURES_PATTERN_KEY);
		}

		public async Task DeleteRibbonPictureAsync(RibbonPicture ribbonPicture)
		{
			if (ribbonPicture == null)
			{
				throw new ArgumentNullException(nameof(ribbonPicture));
			}

			await _ribbonPictureRepository.DeleteAsync(ribbonPicture);

			await _eventPublisher.EntityDeletedAsync(ribbonPicture);

			await _cacheManager.RemoveByPrefixAsync(RIBBONPICTURES_PATTERN_KEY);
		}

		public async Task<List<RibbonPicture>> GetAllRibbonPicturesAsync()
		{
			return await _ribbonPictureRepository.Table.Select(rp => rp).ToListAsync();
		}

		public async Task<RibbonPicture> GetRibbonPictureByIdAsync(int? ribbonPictureId)
		{
			// A null or zero id returns null without touching the cache or the repository.
			if (ribbonPictureId is null or 0)
			{
				return null;
			}

			var key = _cacheManager.PrepareKeyForDefaultCache(RIBBONPICTURES_BY_ID_KEY, ribbonPictureId.Value);

			// On a cache miss, the picture is loaded from the repository and stored under the
			// per-id key until the next picture insert or delete clears the prefix.
			return await _cacheManager.GetAsync(key, async () => await _ribbonPictureRepository.GetByIdAsync(ribbonPictureId.Value));
		}
	}
}
