using Dravafen.Automotive.Common.Domain.Common;
using System.Collections.Generic;
using System;
using Dravafen.Common.Collections;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Services.Common
{
    public interface IPartnerService
    {
        /// <summary>
        /// Adds a partner to the repository. The partner object will be updated with a generated id.
        /// <para></para>
        /// If the partner already exists then an <see cref="System.Data.DataException"/> will be thrown.
        /// </summary>
        /// <param name="partner">The partner to add.</param>
        Partner AddPartner(Partner partner);

        /// <summary>
        /// Replaces a partner from the repository, using the supplied partner.
        /// </summary>
        /// <param name="partner">The partner to update.</param>
        void UpdatePartner(Partner partner);

        /// <summary>
        /// Deletes a partner from the repository, by the given id.
        /// </summary>
        /// <param name="id">The partner to delete.</param>
        void DeletePartner(long id);

        /// <summary>
        /// Deletes a partner from the repository, using the given partner.
        /// </summary>
        /// <param name="partner">The partner to delete.</param>
        void DeletePartner(Partner partner);

        /// <summary>
        /// Finds a partner from the repository, by the given id.
        /// </summary>
        /// <param name="id">The partner to find.</param>
        /// <param name="cached">True to bypass cache.</param>
        Partner GetPartner(long id, bool cached = false);

        /// <summary>
        /// Finds a partner from the repository, by the given name.
        /// </summary>
        /// <param name="name">The partner to find.</param>
        /// <param name="cached">True to bypass cache.</param>
        Partner GetPartner(string name, bool cached = false);

        /// <summary>
        /// Finds a partitioned partner records from the repository, by the parameter.
        /// </summary>
        /// <param name="search">The comapny to filter by name or partner no.</param>
        /// <param name="skip">The number of records to skip in forwarding right.</param>
        /// <param name="take">The number of records to take from the right.</param>
        /// <param name="order">The sorted order.</param>
        /// <param name="cached">True to bypass cache.</param>
        EntityPagedResult<Partner> GetPartnersPaged(string search, int skip, int take, Action<Orderable<Partner>> order, bool cached = false);

        /// <summary>
        /// Finds all items of repository.
        /// </summary>
        /// <param name="order">The sorting options.</param>
        /// <param name="cached">True to bypass cache.</param>
        IEnumerable<Partner> GetPartners(Action<Orderable<Partner>> order, bool cached = false);
    }
}
