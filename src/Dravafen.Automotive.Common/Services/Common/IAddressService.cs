/*
 * Declares the contract for address data: addresses, countries and states or provinces each get
 * add, delete, update, fetch by id and a paged search taking a search string, skip and take counts
 * and an ordering callback, while states or provinces can also be fetched by abbreviation.
 */
using Dravafen.Automotive.Common.Domain.Common;
using Dravafen.Common.Collections;
using Dravafen.Common.Collections.Pagination;
using System;

namespace Dravafen.Automotive.Common.Services.Common
{
    public interface IAddressService
    {
        Address AddAddress(Address address);
        void DeleteAddress(Address address);
        void UpdateAddress(Address address);
        Address GetAddress(long id, bool cached = false);
        IPagedList<Address> FindAddresses(string search, int skip, int take, Action<Orderable<Address>> order, bool cached = false);

        Country AddCountry(Country country);
        void DeleteCountry(Country country);
        void UpdateCountry(Country country);
        Country GetCountry(long id, bool cached = false);
        IPagedList<Country> FindCountries(string search, int skip, int take, Action<Orderable<Country>> order, bool cached = false);

        StateProvince AddStateProvince(StateProvince stateProvince);
        void DeleteStateProvince(StateProvince stateProvince);
        void UpdateStateProvince(StateProvince stateProvince);
        StateProvince GetStateProvince(long id, bool cached = false);
        /// <summary>
        /// The overload is chosen by argument type, so a string call resolves here and a numeric id
        /// resolves to the lookup above.
        /// </summary>
        StateProvince GetStateProvince(string abbreviation, bool cached = false);
        IPagedList<StateProvince> FindStateProvinces(string search, int skip, int take, Action<Orderable<StateProvince>> order, bool cached = false);
    }
}
