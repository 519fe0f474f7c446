/*
 * Stands in for ABP's Volo.Abp.EventBus package, which is not served here: the local event
 * handler. ABP's conventions expose a class named ...LocalEventHandler under this interface, and
 * the repositories call the handlers of an entity's creating event on insert.
 */
namespace Volo.Abp.EventBus;

public interface ILocalEventHandler<in TEvent>
{
    Task HandleEventAsync(TEvent eventData);
}
