// Stand-in for nopCommerce's Nop.Services.Configuration: settings stored as name/value rows per
// store in the Setting table, loaded into ISettings classes ("classname.propertyname" keys) and
// cached until ClearCacheAsync or a save that asks to clear the cache.
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Configuration;
using Nop.Data;

namespace Nop.Services.Configuration;

public interface ISettingService
{
    Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new();
    Task<ISettings> LoadSettingAsync(Type type, int storeId = 0);
    Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new();
    Task SaveSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new();
    Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new();
    Task DeleteSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new();
    Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false);
    Task ClearCacheAsync();
}

public class SettingService(IRepository<Setting> settingRepository, IStaticCacheManager staticCacheManager) : ISettingService
{
    private const string SettingsPrefix = "Nop.setting.";
    private static readonly CacheKey AllSettingsKey = new("Nop.setting.all", SettingsPrefix);

    public async Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new() =>
        (T)await LoadSettingAsync(typeof(T), storeId);

    public async Task<ISettings> LoadSettingAsync(Type type, int storeId = 0)
    {
        var settings = (ISettings)Activator.CreateInstance(type);
        foreach (var property in Properties(type))
        {
            var value = await GetSettingByKeyAsync<string>(Key(type, property.Name), null, storeId, true);
            // Here a stored value that the property's converter cannot parse throws, and types
            // without a string converter are read as JSON. nopCommerce skips a property whose
            // converter cannot convert from string, or that reports the text as not valid, and
            // leaves the property at its default.
            if (value is not null)
                property.SetValue(settings, FromString(value, property.PropertyType));
        }
        return settings;
    }

    public async Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new()
    {
        foreach (var property in Properties(typeof(T)))
            await SetSettingAsync(Key(typeof(T), property.Name), property.GetValue(settings), storeId, false);
        await ClearCacheAsync();
    }

    public async Task SaveSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true) where T : ISettings, new()
    {
        await SetSettingAsync(Key(typeof(T), PropertyName(keySelector)), keySelector.Compile()(settings), storeId, clearCache);
    }

    public async Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new() =>
        await FindAsync(Key(typeof(T), PropertyName(keySelector)), storeId) is not null;

    public async Task DeleteSettingAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0) where T : ISettings, new()
    {
        var setting = await FindAsync(Key(typeof(T), PropertyName(keySelector)), storeId);
        if (setting is not null)
        {
            await settingRepository.DeleteAsync(setting);
            await ClearCacheAsync();
        }
    }

    public async Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false)
    {
        var setting = await FindAsync(key, storeId);
        if (setting is null && storeId > 0 && loadSharedValueIfNotFound)
            setting = await FindAsync(key, 0);
        return setting is null ? defaultValue : (T)FromString(setting.Value, typeof(T));
    }

    public Task ClearCacheAsync() => staticCacheManager.RemoveByPrefixAsync(SettingsPrefix);

    private async Task SetSettingAsync(string key, object value, int storeId, bool clearCache)
    {
        var text = ToString(value);
        var setting = await FindAsync(key, storeId);
        if (setting is null)
            await settingRepository.InsertAsync(new Setting { Name = key, Value = text, StoreId = storeId });
        else
        {
            setting.Value = text;
            await settingRepository.UpdateAsync(setting);
        }
        if (clearCache)
            await ClearCacheAsync();
    }

    private async Task<Setting> FindAsync(string key, int storeId)
    {
        var all = await staticCacheManager.GetAsync(AllSettingsKey, () => Task.FromResult(settingRepository.Table.ToList()));
        return all.FirstOrDefault(s => s.StoreId == storeId && s.Name.Equals(key, StringComparison.OrdinalIgnoreCase));
    }

    private static IEnumerable<PropertyInfo> Properties(Type type) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite);

    private static string Key(Type type, string propertyName) => $"{type.Name}.{propertyName}".ToLowerInvariant();

    private static string PropertyName<T, TPropType>(Expression<Func<T, TPropType>> keySelector) =>
        ((MemberExpression)keySelector.Body).Member.Name;

    private static string ToString(object value)
    {
        if (value is null)
            return string.Empty;
        var converter = TypeDescriptor.GetConverter(value.GetType());
        return converter.CanConvertFrom(typeof(string))
            ? converter.ConvertToInvariantString(value)
            : JsonSerializer.Serialize(value, value.GetType());
    }

    private static object FromString(string value, Type type)
    {
        var converter = TypeDescriptor.GetConverter(type);
        if (converter.CanConvertFrom(typeof(string)))
            return type == typeof(string) || value.Length > 0 ? converter.ConvertFromInvariantString(value) : null;
        return value.Length == 0 ? null : JsonSerializer.Deserialize(value, type);
    }
}
