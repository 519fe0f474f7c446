/*
 * Rejects creating a node whose code is already used by another node. ABP raises this local event
 * while the new entity is being inserted, within the same unit of work. Throwing
 * UserFriendlyException here therefore aborts the insert, and the caller receives a message that
 * names the code.
 */
using Zalvotia.Ics.ComponentTrack.Nodes;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;
using Volo.Abp.MultiTenancy;

namespace Zalvotia.Ics.SettlingTank.Application.LocalEventHandlers;

public class ComponentTrackNodeLocalEventHandler : ILocalEventHandler<EntityCreatingEventData<ComponentTrackNode>>, ITransientDependency
{
    private readonly IComponentTrackNodeRepository _repository;
    private readonly IDataFilter _dataFilter;

    public ComponentTrackNodeLocalEventHandler(IComponentTrackNodeRepository repository, IDataFilter dataFilter)
    {
        _repository = repository;
        _dataFilter = dataFilter;
    }

    public async Task HandleEventAsync(EntityCreatingEventData<ComponentTrackNode> eventData)
    {
        var entity = eventData.Entity;
        // With the tenant filter off, a code held by a node in any tenant counts as taken.
        using (_dataFilter.Disable<IMultiTenant>())
        {
            var query = await _repository.GetQueryableAsync();
            // The Id condition stops the new entity from matching itself if the query can already
            // see it. A count above zero means another node holds the code.
            if (await _repository.AsyncExecuter.CountAsync(query.Where(x => x.Code == entity.Code && x.Id != entity.Id)) > 0)
                throw new UserFriendlyException($"该标签【{entity.Code}】已使用，无法再绑定！");
        }
    }
}
