/*
 * Adds, updates, deletes and looks up Company records through a repository, raising an entity
 * event after each write. Every read takes a cached flag: false queries the repository directly,
 * true goes through a keyed cache. Search and list methods take an ordering callback and return
 * either plain sequences or result wrappers.
 */
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Automotive.Common.Services.Common;
using Dravafen.Common.Collections;
using Dravafen.Common.Collections.Linq;
using Dravafen.Common.Domain;
using Dravafen.Common.Notification;
using Dravafen.Common.Utility;
using Dravafen.Data;
using Dravafen.Web.Frame.Caching;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Dravafen.Automotive.Frame.Common
{
    public class CompanyService : ICompanyService
    {
        private readonly IEventPublisher _eventPublisher;
        private readonly IRepository<Company> _companyRepository;

        public CompanyService(IEventPublisher eventPublisher, IRepository<Company> companyRepository)
        {
            this._eventPublisher = eventPublisher;
            this._companyRepository = companyRepository;
        }


        public Company AddCompany(Company company)
        {
            // The event is raised only after the insert returns, and the same instance is handed
            // back to the caller.
            company.NotNull(nameof(company));
            _companyRepository.Insert(company);
            //event
            _eventPublisher.EntityInserted(company);
            return company;
        }

        public void DeleteCompany(long id)
        {
            // Looks the company up by id without the cache, then passes the result to the overload
            // below.
            DeleteCompany(GetCompany(id));
        }

        public void DeleteCompany(Company company)
        {
            company.NotNull(nameof(company));

            _companyRepository.Delete(company);
            //event
            _eventPublisher.EntityDeleted(company);
        }

        public void UpdateCompany(Company company)
        {
            company.NotNull(nameof(company));

            _companyRepository.Update(company);
            //event
            _eventPublisher.EntityUpdated(company);
        }

        public Company GetCompany(long id, bool cached = false)
        {
            // Cached lookups use one key per id, for example app.company.byid-7, so each id is
            // cached separately.
            if (!cached)
            {
                return _companyRepository.Get(x => x.Id == id);
            }
            return _companyRepository.Table.Where(x => x.Id == id)
                .CachedOne($"app.company.byid-{id}");
        }
        public Company GetCompany(string name, bool cached = false)
        {
            // Cached lookups use one key per name exactly as given, so names differing in case get
            // separate entries.
            if (!cached)
            {
                return _companyRepository.Get(x => x.Name == name);
            }
            return _companyRepository.Table.Where(x => x.Name == name)
                .CachedOne($"app.company.byname-{name}");
        }

        public EntityPagedResult<Company> FindCompanies(string search, int skip, int take, Action<Orderable<Company>> orderer, bool cached = false, Expression<Func<Company, bool>> where = null)
        {
            try
            {
                // Starts from an always-true predicate so the search condition is And-ed on only
                // when search text is present.
                var filter = PredicateBuilder.True<Company>();
                IQueryable<Company> all = _companyRepository.Table;
                var key = "app.company.all";
                if (cached)
                {
                    // Uses the same app.company.all key as GetCompanies, so both read one cached
                    // set.
                    all = all.Cached(key).AsQueryable();
                }

                if (!string.IsNullOrEmpty(search))
                {
                    // Matches the text case-insensitively in the name or, when it is not empty,
                    // the operation authority.
                    filter = filter.And(x =>
                           x.Name.ToString().Contains(search, StringComparison.InvariantCultureIgnoreCase)
                           || (!string.IsNullOrEmpty(x.OperationAuthority) && x.OperationAuthority.Contains(search, StringComparison.InvariantCultureIgnoreCase))
                         );
                }

                if (where != null)
                {
                    filter = filter.And(where);
                }

                var result = all.Where(filter);

                // The total is counted on the filtered set before ordering and paging, so with 57
                // matches and take 10 it still reports 57.
                var count = result.Count();

                return result
                    .Ordered(orderer)
                    .Paged(skip, take, count)
                    .Succeeded();
            }
            catch (Exception exception)
            {
                // Any exception raised while building or running the query comes back as a failed
                // result instead of propagating.
                return EntityPagedResult<Company>.Failed(exception);
            }
        }

        public IEnumerable<Company> GetCompanies(Action<Orderable<Company>> order, bool cached = false)
        {
            IEnumerable<Company> model;
            if (!cached)
            {
                model = _companyRepository.Table;
            }
            else
            {
                model = _companyRepository.Table.Cached("app.company.all");
            }

            return model.Ordered(order);
        }

        public EntitySetResult<Company> GetCustomers(Action<Orderable<Company>> order, bool cached = false)
        {
            IEnumerable<Company> model;
            if (!cached)
            {
                model = _companyRepository.Table.Where(x => x.IsCustomer);
            }
            else
            {
                // Customers and suppliers each have their own cache key, separate from the full
                // company list.
                model = _companyRepository.Table.Where(x => x.IsCustomer).Cached($"app.company.customers");

            }

            return model.Ordered(order).Succeeded();
        }

        public EntitySetResult<Company> GetSuppliers(Action<Orderable<Company>> order, bool cached = false)
        {
            IEnumerable<Company> model;
            if (!cached)
            {
                model = _companyRepository.Table.Where(x => x.IsSupplier);
            }
            else
            {
                model = _companyRepository.Table.Where(x => x.IsSupplier).Cached($"app.company.suppliers");

            }

            return model.Ordered(order).Succeeded();
        }
    }
}
