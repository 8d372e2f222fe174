using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Common.Collections;
using Dravafen.Common.Domain;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Dravafen.Automotive.Common.Services.Common
{
    public interface ICompanyService
    {
        /// <summary>
        /// Adds a company to the repository. The company object will be updated with a generated id.
        /// <para></para>
        /// If the company already exists then an <see cref="System.Data.DataException"/> will be thrown.
        /// </summary>
        /// <param name="company">The company to add.</param>
        Company AddCompany(Company company);

        /// <summary>
        /// Replaces a company from the repository, using the supplied company.
        /// </summary>
        /// <param name="company">The company to update.</param>
        void UpdateCompany(Company company);

        /// <summary>
        /// Deletes a company from the repository, by the given id.
        /// </summary>
        /// <param name="id">The company to delete.</param>
        void DeleteCompany(long id);

        /// <summary>
        /// Deletes a company from the repository, using the given company.
        /// </summary>
        /// <param name="company">The company to delete.</param>
        void DeleteCompany(Company company);

        /// <summary>
        /// Finds a company from the repository, by the given id.
        /// </summary>
        /// <param name="id">The company to find.</param>
        /// <param name="cached">True to bypass cache.</param>
        Company GetCompany(long id, bool cached = false);

        /// <summary>
        /// Finds a company from the repository, by the given name.
        /// </summary>
        /// <param name="name">The company to find.</param>
        /// <param name="cached">True to bypass cache.</param>
        Company GetCompany(string name, bool cached = false);

        /// <summary>
        /// Finds a partitioned company records from the repository, by the parameter.
        /// </summary>
        /// <param name="search">The comapny to filter by name or company no.</param>
        /// <param name="skip">The number of records to skip in forwarding right.</param>
        /// <param name="take">The number of records to take from the right.</param>
        /// <param name="order">The sorted order.</param>
        /// <param name="cached">True to bypass cache.</param>
        /// <param name="where">A further condition the records must meet before paging, or null.</param>
        EntityPagedResult<Company> FindCompanies(string search, int skip, int take, Action<Orderable<Company>> order, bool cached = false, Expression<Func<Company, bool>> where = null);

        /// <summary>
        /// Finds all items of repository.
        /// </summary>
        /// <param name="order">The sorting options.</param>
        /// <param name="cached">True to bypass cache.</param>
        IEnumerable<Company> GetCompanies(Action<Orderable<Company>> order, bool cached = false);

        /// <summary>
        /// Finds collection of customer type.
        /// </summary>
        /// <param name="order">The sorting options.</param>
        /// <param name="cached">True to bypass cache.</param>
        EntitySetResult<Company> GetCustomers(Action<Orderable<Company>> order, bool cached = false);

        /// <summary>
        /// Finds collection of supplier type.
        /// </summary>
        /// <param name="order">The sorting options.</param>
        /// <param name="cached">True to bypass cache.</param>
        EntitySetResult<Company> GetSuppliers(Action<Orderable<Company>> order, bool cached = false);
    }
}
