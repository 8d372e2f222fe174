/*
 * Creates, updates, deletes and reads Partner records through a repository, publishing an entity
 * event after each write. Reads take a cached flag: when it is true, results are stored under keys
 * beginning with "app.partners.", the prefix the cache consumer clears on ModelChanged<Partner>.
 * The paged and full-list reads share one "app.partners.all" entry holding the entire table, so
 * filtering, ordering and paging then run in memory over that snapshot.
 */
using System;
using System.Linq;
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Common.Services.Common;
using Dravafen.Common.Collections;
using Dravafen.Common.Collections.Linq;
using Dravafen.Common.Domain;
using Dravafen.Common.Notification;
using Dravafen.Common.Utility;
using Dravafen.Data;
using Dravafen.Web.Frame.Caching;

namespace Dravafen.Automotive.Frame.Common
{
    public class PartnerService : IPartnerService
    {
        private readonly IEventPublisher _eventPublisher;
        private readonly IRepository<Partner> _partnerRepository;

        public PartnerService(IEventPublisher eventPublisher, IRepository<Partner> partnerRepository)
        {
            _eventPublisher = eventPublisher;
            _partnerRepository = partnerRepository;
        }

        public Partner AddPartner(Partner partner)
        {
            Guard.NotNull(partner, "partner");

            _partnerRepository.Insert(partner);

            // The event is published only after the insert call returns, so a failing insert
            // publishes nothing.
            _eventPublisher.EntityInserted(partner);

            return partner;
        }

        public void DeletePartner(long id)
        {
            // Uses the uncached lookup; an id with no matching partner sends null into the Guard
            // check of the overload below.
            DeletePartner(GetPartner(id));
        }

        public void DeletePartner(Partner partner)
        {
            Guard.NotNull(partner, "partner");

            _partnerRepository.Delete(partner);

            _eventPublisher.EntityDeleted(partner);
        }

        public void UpdatePartner(Partner partner)
        {
            Guard.NotNull(partner, "partner");

            _partnerRepository.Update(partner);

            _eventPublisher.EntityUpdated(partner);
        }

        public Partner GetPartner(long id, bool cached = false)
        {
            if (!cached)
                return _partnerRepository.Get(x => x.Id == id);

            // The key embeds the id, for example id 42 gives "app.partners.byid-42".
            return _partnerRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.partners.byid-{0}", id));
        }

        public Partner GetPartner(string name, bool cached = false)
        {
            if (!cached)
                return _partnerRepository.Get(x => x.Name == name);

            // The key embeds the raw name, so a null name produces "app.partners.byname-".
            return _partnerRepository.Table.Where(x => x.Name == name).CachedOne(string.Format("app.partners.byname-{0}", name));
        }

        public EntityPagedResult<Partner> GetPartnersPaged(string search, int skip, int take, Action<Orderable<Partner>> orderer, bool cached = false)
        {
            try
            {
                // Starts from an always-true predicate so an empty or null search applies no
                // filter.
                var pred = PredicateBuilder.True<Partner>();

                var query = _partnerRepository.Table;
                var cachekey = string.Format("app.partners.all");

                if (cached)
                    query = query.Cached(cachekey).AsQueryable();

                if (!string.IsNullOrEmpty(search))
                    pred = pred.And(x => x.Name.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase));

                var filtered = query.Where(pred);
                // The total is counted before ordering and paging so Paged receives the full match
                // count, not the page size.
                var count = filtered.Count();

                return filtered.Ordered(orderer).Paged(skip, take, count).Succeeded();
            }
            catch (Exception e)
            {
                // Any exception, including one from the search filter or cache, is returned as a
                // failed result instead of being thrown.
                return EntityPagedResult<Partner>.Failed(e);
            }
        }

        public System.Collections.Generic.IEnumerable<Partner> GetPartners(Action<Orderable<Partner>> order, bool cached = false)
        {
            if (!cached)
                return _partnerRepository.Table.Ordered(order);

            // Shares the "app.partners.all" entry with GetPartnersPaged, so whichever method fills
            // it first supplies the snapshot both use.
            return _partnerRepository.Table.Cached("app.partners.all").Ordered(order);
        }
    }
}
