/*
 * Keeps the lookup lists that items refer to (item options, manufacturers, manufacturer models,
 * title statuses, expense types) and replaces an item's child collections. Manufacturers,
 * manufacturer models and title statuses follow one pattern. A Get by id can read through a cache
 * key carrying that id, and a search filters the table or one cached copy of it. Add, Update and
 * Delete write through the repository and then publish the matching entity event. The methods that
 * change an item's options, expenses, issues and payments empty the collection, then add the given
 * entries, and save nothing themselves.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dravafen.Automotive.Common.Domain.Auto;
using Dravafen.Automotive.Common.Services.Auto;
using Dravafen.Common.Collections;
using Dravafen.Common.Collections.Linq;
using Dravafen.Common.Domain;
using Dravafen.Common.Notification;
using Dravafen.Common.Utility;
using Dravafen.Data;
using Dravafen.Web.Frame.Caching;

namespace Dravafen.Automotive.Frame.Auto
{
    public partial class ItemService:IItemService
    {
        /// <summary>
        /// Reads an option by id, through a cache key carrying the id when cached is true.
        /// ChangeItemOptions and DeleteItemOption use the uncached form.
        /// </summary>
        public EntityResult<ItemOption> GetItemOption(long id, bool cached = false)
        {
            return EntityResult<ItemOption>.Succeeded(
                cached
                    ? _itemOptionRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.Itemoption.byid-{0}", id))
                    : _itemOptionRepository.Get(x => x.Id == id));
        }
     

      

        /// <summary>
        /// Same as the id lookup, but by exact name and cached under a key per name.
        /// </summary>
        public EntityResult<ItemOption> GetItemOption(string name, bool cached = false)
        {
            return EntityResult<ItemOption>.Succeeded(
               cached
                ? _itemOptionRepository.Table.Where(x => x.Name == name).CachedOne(string.Format("app.Itemoption.byname-{0}", name))
                : _itemOptionRepository.Get(x => x.Name == name));
        }

        /// <summary>
        /// Only each given option's Id is used: the object added is the one that GetItemOption
        /// loads for that id, not the object passed in.
        /// </summary>
        public void ChangeItemOptions(Item item, IEnumerable<ItemOption> options)
        {
            // Iterates a ToList snapshot, since the standard collections do not allow removal
            // while they are being enumerated. Each pass removes one option with that Id, so the
            // collection ends empty.
            foreach (var option in item.Options.ToList())
            {
                var current = item.Options.FirstOrDefault(x => x.Id == option.Id);
                item.Options.Remove(current);
            }

            foreach (var option in options)
            {
                var stored = GetItemOption(option.Id).Entity;
                item.Options.Add(stored);
            }
        }

        /// <summary>
        /// Removes every current expense, then adds each given expense object as passed, without
        /// reloading it.
        /// </summary>
        public void ChangeItemExpenses(Item item, IEnumerable<ItemExpense> expenses)
        {
            foreach (var expense in item.ExpenseList.ToList())
            {
                var current = item.ExpenseList.FirstOrDefault(x => x.Id == expense.Id);
                if (current != null)
                {
                    item.ExpenseList.Remove(current);
                }
            }

            foreach (var expense in expenses)
            {
                item.ExpenseList.Add(expense);
            }
        }

        /// <summary>
        /// Works like ChangeItemExpenses for issues and also refreshes the item's counters from the
        /// given list. Five issues, two Fixed and one InProcess, set IssueCount 5, IssueFixedCount
        /// 2 and IssueInProcessCount 1.
        /// </summary>
        public void ChangeItemIssues(Item item, IEnumerable<ItemIssue> issues)
        {
            foreach (var issue in item.Issues.ToList())
            {
                var current = item.Issues.FirstOrDefault(x => x.Id == issue.Id);
                if (current != null)
                {
                    item.Issues.Remove(current);
                }
            }

            foreach (var issue in issues)
            {
                item.Issues.Add(issue);
            }

            item.IssueCount = issues.Count();
            item.IssueFixedCount = issues.Count(x => x.IssueStatus == ItemIssueStatus.Fixed);
            item.IssueInProcessCount = issues.Count(x => x.IssueStatus == ItemIssueStatus.InProcess);
        }

        /// <summary>
        /// Replaces the item's payments with the given ones in the same remove-all-then-add way.
        /// </summary>
        public void UpdateItemPayments(Item item, IEnumerable<ItemPayment> payments)
        {
            foreach (var payment in item.Payments.ToList())
            {
                var current = item.Payments.FirstOrDefault(x => x.Id == payment.Id);
                if (current != null)
                {
                    item.Payments.Remove(current);
                }
            }

            foreach (var payment in payments)
            {
                item.Payments.Add(payment);
            }
        }

        /// <summary>
        /// Lists manufacturers whose name contains search, ignoring case, sorted by orderer. An
        /// empty search keeps the always-true predicate and returns all of them.
        /// </summary>
        public EntitySetResult<Manufacturer> GetManufacturers(string search, Action<Orderable<Manufacturer>> orderer, bool cached = false)
        {
            var query = _manufacturerRepository.Table;
            string cacheName = string.Format("app.manufacturer.all");
            var resultExpression = PredicateBuilder.True<Manufacturer>();

            if (cached)
            {
                // When cached is true, the whole table is read through one fixed key and filtered
                // afterwards, so every search shares that cached list.
                query = query.Cached(cacheName).AsQueryable();
            }

            if (!string.IsNullOrEmpty(search))
            {
                resultExpression = x => x.Name.Contains(search, StringComparison.InvariantCultureIgnoreCase);
            }


            var result = query.Where(resultExpression).Ordered(orderer);

            return result.Succeeded();
        }

        public EntityResult<Manufacturer> GetManufacturer(long id, bool cached = false)
        {
            return EntityResult<Manufacturer>.Succeeded(
                cached
                    ? _manufacturerRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.manufacturer.byid-{0}", id))
                    : _manufacturerRepository.Get(x => x.Id == id));
        }

        /// <summary>
        /// Inserts, then publishes the inserted event. AddMakeIfNotExists uses it to create a make
        /// it could not find, and takes the result's Entity.
        /// </summary>
        public EntityResult<Manufacturer> AddManufacturer(Manufacturer manufacturer)
        {
            Guard.NotNull(manufacturer, "manufacturer");

            var entity = EntityResult<Manufacturer>.Succeeded(manufacturer);

            _manufacturerRepository.Insert(manufacturer);

            _eventPublisher.EntityInserted(manufacturer);
            return entity;
        }

        public EntityResult<Manufacturer> UpdateManufacturer(Manufacturer manufacturer)
        {
            Guard.NotNull(manufacturer, "manufacturer");

            _manufacturerRepository.Update(manufacturer);

            _eventPublisher.EntityUpdated(manufacturer);
            return EntityResult<Manufacturer>.Succeeded(manufacturer);
        }

        /// <summary>
        /// Looks the manufacturer up uncached and deletes what comes back as Entity. An unknown id
        /// sends that value to the Guard check below.
        /// </summary>
        public EntityResult<Manufacturer> DeleteManufacturer(long id)
        {
            return DeleteManufacturer(GetManufacturer(id).Entity);
        }

        public EntityResult<Manufacturer> DeleteManufacturer(Manufacturer manufacturer)
        {
            Guard.NotNull(manufacturer, "manufacturer");

            _manufacturerRepository.Delete(manufacturer);

            _eventPublisher.EntityDeleted(manufacturer);
            return EntityResult<Manufacturer>.Succeeded(manufacturer);
        }

        /// <summary>
        /// Manufacturer is loaded because the search needs it: a model matches when its own name or
        /// its manufacturer's name contains search, ignoring case. A model with no manufacturer can
        /// match only on its own name.
        /// </summary>
        public EntitySetResult<ManufacturerModel> GetManufacturerModels(string search, Action<Orderable<ManufacturerModel>> orderer, bool cached = false)
        {
            var query = _manufacturerModelRepository.Table.Include(x => x.Manufacturer);
            string cacheName = string.Format("app.manufacturermodel.all");
            var resultExpression = PredicateBuilder.True<ManufacturerModel>();

            if (cached)
            {
                query = query.Cached(cacheName).AsQueryable();
            }

            if (!string.IsNullOrEmpty(search))
            {
                resultExpression = x => x.Name.Contains(search, StringComparison.InvariantCultureIgnoreCase) || (x.Manufacturer != null && x.Manufacturer.Name.Contains(search, StringComparison.InvariantCultureIgnoreCase));
            }


            var result = query.Where(resultExpression).Ordered(orderer);

            return result.Succeeded();
        }

        public EntityResult<ManufacturerModel> GetManufacturerModel(long id, bool cached = false)
        {
            return EntityResult<ManufacturerModel>.Succeeded(
                cached
                    ? _manufacturerModelRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.manufacturermodel.byid-{0}", id))
                    : _manufacturerModelRepository.Get(x => x.Id == id));
        }

        /// <summary>
        /// Exact-name lookup. AddModelIfNotExists calls it uncached with a trimmed name and treats
        /// a null Entity as not found.
        /// </summary>
        public EntityResult<ManufacturerModel> GetManufacturerModel(string model, bool cached = false)
        {
            return EntityResult<ManufacturerModel>.Succeeded(
                cached
                    ? _manufacturerModelRepository.Table.Where(x => x.Name == model).CachedOne(string.Format("app.manufacturermodel.byname-{0}", model))
                    : _manufacturerModelRepository.Get(x => x.Name == model));
        }

        /// <summary>
        /// AddModelIfNotExists calls this with the Id of the make it found or added as
        /// ManufacturerId.
        /// </summary>
        public EntityResult<ManufacturerModel> AddManufacturerModel(ManufacturerModel manufacturerModel)
        {
            Guard.NotNull(manufacturerModel, "manufacturerModel");

            var entity = EntityResult<ManufacturerModel>.Succeeded(manufacturerModel);

            _manufacturerModelRepository.Insert(manufacturerModel);

            _eventPublisher.EntityInserted(manufacturerModel);
            return entity;
        }

        public EntityResult<ManufacturerModel> UpdateManufacturerModel(ManufacturerModel manufacturerModel)
        {
            Guard.NotNull(manufacturerModel, "manufacturerModel");

            _manufacturerModelRepository.Update(manufacturerModel);

            _eventPublisher.EntityUpdated(manufacturerModel);
            return EntityResult<ManufacturerModel>.Succeeded(manufacturerModel);
        }

        public EntityResult<ManufacturerModel> DeleteManufacturerModel(long id)
        {
            return DeleteManufacturerModel(GetManufacturerModel(id).Entity);
        }

        public EntityResult<ManufacturerModel> DeleteManufacturerModel(ManufacturerModel manufacturerModel)
        {
            Guard.NotNull(manufacturerModel, "manufacturerModel");

            _manufacturerModelRepository.Delete(manufacturerModel);

            _eventPublisher.EntityDeleted(manufacturerModel);
            return EntityResult<ManufacturerModel>.Succeeded(manufacturerModel);
        }


        /// <summary>
        /// Writes through the status repository, then publishes the matching entity event, in the
        /// same way as the manufacturer methods.
        /// </summary>
        public EntityResult<ItemTitleStatus> AddItemTitleStatus(ItemTitleStatus itemStatus)
        {
            Guard.NotNull(itemStatus, "itemStatus");

            var entity = EntityResult<ItemTitleStatus>.Succeeded(itemStatus);

            _itemStatusRepository.Insert(itemStatus);

            _eventPublisher.EntityInserted(itemStatus);
            return entity;
        }

        public EntityResult<ItemTitleStatus> UpdateItemTitleStatus(ItemTitleStatus itemStatus)
        {
            Guard.NotNull(itemStatus, "itemStatus");

            _itemStatusRepository.Update(itemStatus);

            _eventPublisher.EntityUpdated(itemStatus);
            return EntityResult<ItemTitleStatus>.Succeeded(itemStatus);
        }

        public EntityResult<ItemTitleStatus> DeleteItemTitleStatus(long id)
        {
            return DeleteItemTitleStatus(GetItemTitleStatus(id).Entity);
        }

        public EntityResult<ItemTitleStatus> DeleteItemTitleStatus(ItemTitleStatus itemStatus)
        {
            Guard.NotNull(itemStatus, "itemStatus");

            _itemStatusRepository.Delete(itemStatus);

            _eventPublisher.EntityDeleted(itemStatus);
            return EntityResult<ItemTitleStatus>.Succeeded(itemStatus);
        }

        /// <summary>
        /// Reads a title status by id, through a cache key per id when cached is true.
        /// DeleteItemTitleStatus uses the uncached form.
        /// </summary>
        public EntityResult<ItemTitleStatus> GetItemTitleStatus(long id, bool cached = false)
        {
            return EntityResult<ItemTitleStatus>.Succeeded(
               cached
                   ? _itemStatusRepository.Table.Where(x => x.Id == id).CachedOne(string.Format("app.itemstatus.byid-{0}", id))
                   : _itemStatusRepository.Get(x => x.Id == id));
        }




        /// <summary>
        /// Lists title statuses whose Name contains search, ignoring case. When cached is true, the
        /// full list is read under one fixed key and filtered afterwards.
        /// </summary>
        public EntitySetResult<ItemTitleStatus> GetItemTitleStatuses(string search, Action<Orderable<ItemTitleStatus>> orderer, bool cached = false)
        {
            var query = _itemStatusRepository.Table;
            var resultExpression = PredicateBuilder.True<ItemTitleStatus>();
            string cacheName = string.Format("app.itemstatus.all");
            if (cached)
            {
                query = query.Cached(cacheName).AsQueryable();
            }

            if (!string.IsNullOrEmpty(search))
            {
                resultExpression = x => x.Name.Contains(search, StringComparison.InvariantCultureIgnoreCase);
            }


            var result = query.Where(resultExpression).Ordered(orderer);


            return result.Succeeded();
        }



        /// <summary>
        /// Expense types are only written here: each insert, update or delete goes through their
        /// repository and is followed by its entity event.
        /// </summary>
        public EntityResult<ExpenseType> AddExpenseType(ExpenseType expenseType)
        {
            Guard.NotNull(expenseType, "expenseType");

            var entity = EntityResult<ExpenseType>.Succeeded(expenseType);

            _expenseTypeRepository.Insert(expenseType);

            _eventPublisher.EntityInserted(expenseType);
            return entity;
        }

        public EntityResult<ExpenseType> UpdateExpenseType(ExpenseType expenseType)
        {
            Guard.NotNull(expenseType, "expenseType");

            _expenseTypeRepository.Update(expenseType);

            _eventPublisher.EntityUpdated(expenseType);
            return EntityResult<ExpenseType>.Succeeded(expenseType);
        }

        /// <summary>
        /// Finds the expense type through GetExpenseType and passes its Entity to the overload
        /// below.
        /// </summary>
        public EntityResult<ExpenseType> DeleteExpenseType(long id)
        {
            return DeleteExpenseType(GetExpenseType(id).Entity);
        }

        public EntityResult<ExpenseType> DeleteExpenseType(ExpenseType expenseType)
        {
            Guard.NotNull(expenseType, "expenseType");

            _expenseTypeRepository.Delete(expenseType);

            _eventPublisher.EntityDeleted(expenseType);
            return EntityResult<ExpenseType>.Succeeded(expenseType);
        }

        
    }
}
