// Stand-in for nopCommerce's Nop.Core.Events and Nop.Services.Events: entity events, the event
// publisher that hands each event to every registered IConsumer<T>, and the consumer interface.
using Microsoft.Extensions.DependencyInjection;
using Nop.Services.Events;

namespace Nop.Core.Events
{
    public class EntityInsertedEvent<T>(T entity) where T : BaseEntity
    {
        public T Entity { get; } = entity;
    }

    public class EntityUpdatedEvent<T>(T entity) where T : BaseEntity
    {
        public T Entity { get; } = entity;
    }

    public class EntityDeletedEvent<T>(T entity) where T : BaseEntity
    {
        public T Entity { get; } = entity;
    }

    public interface IEventPublisher
    {
        Task PublishAsync<TEvent>(TEvent @event);
    }

    public class EventPublisher(IServiceProvider serviceProvider) : IEventPublisher
    {
        public Task PublishAsync<TEvent>(TEvent @event)
        {
            // Each consumer runs synchronously, and an exception stops the rest; nopCommerce
            // awaits HandleEventAsync for each consumer and logs any exception instead.
            foreach (var consumer in serviceProvider.GetServices<IConsumer<TEvent>>())
                consumer.HandleEvent(@event);
            return Task.CompletedTask;
        }
    }

    public static class EventPublisherExtensions
    {
        public static Task EntityInsertedAsync<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity =>
            eventPublisher.PublishAsync(new EntityInsertedEvent<T>(entity));

        public static Task EntityUpdatedAsync<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity =>
            eventPublisher.PublishAsync(new EntityUpdatedEvent<T>(entity));

        public static Task EntityDeletedAsync<T>(this IEventPublisher eventPublisher, T entity) where T : BaseEntity =>
            eventPublisher.PublishAsync(new EntityDeletedEvent<T>(entity));
    }
}

namespace Nop.Services.Events
{
    public interface IConsumer<T>
    {
        void HandleEvent(T eventMessage);
    }
}
