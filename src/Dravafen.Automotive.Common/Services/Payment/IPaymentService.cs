/*
 * Declares the contract for managing payment services, payment transactions, payment totals and
 * per-user debit and credit operations. Reads take an optional cached flag. List queries accept a
 * search string and an orderer callback, and the transaction and operation queries are paged by
 * skip and take. Writes return result objects that wrap the affected entity.
 */
using System;
using Dravafen.Automotive.Common.Domain.Finance;
using Dravafen.Common.Collections;
using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Services.Payment
{
	public interface IPaymentService
	{
		#region Services

		EntityResult<PaymentService> InsertPaymentService(PaymentService paymentService);
		EntityResult<PaymentService> DeletePaymentService(PaymentService paymentService);
		EntityResult<PaymentService> UpdatePaymentService(PaymentService paymentService);
		
		EntityResult<PaymentService> GetPaymentServiceById(int id, bool cached = false);
		EntitySetResult<PaymentService> GetPaymentServices(string search = null,
			Action<Orderable<PaymentService>> orderer = null, bool cached = false);

		#endregion

		#region Transactions

		EntityResult<PaymentTransaction> AddPaymentTransaction(PaymentTransaction transaction);
		EntityResult<PaymentTransaction> UpdatePaymentTransaction(PaymentTransaction transaction);
		EntityResult<PaymentTransaction> DeletePaymentTransaction(PaymentTransaction transaction);
		/// <summary>
		/// Overload that deletes by transaction id instead of by entity.
		/// </summary>
		EntityResult<PaymentTransaction> DeletePaymentTransaction(long id);
		PaymentTransaction GetPaymentTransaction(long id, bool cached = false);
		/// <summary>
		/// Overload that looks up a transaction by its string number instead of its numeric id.
		/// </summary>
		PaymentTransaction GetPaymentTransaction(string no, bool cached = false);

		/// <summary>
		/// Both date bounds are nullable, so either may be passed as null.
		/// </summary>
		EntityPagedResult<PaymentTransaction> GetPaymentTransaction(DateTime? from, DateTime? to, string search,
			int skip, int take, Action<Orderable<PaymentTransaction>> orderer = null, bool cached = false);

		#endregion

		#region Totals

		EntityResult<PaymentTotals> GetPaymentTotals(bool cached = false);

		#endregion

		#region Payment

		/// <summary>
		/// Takes the operation type explicitly, unlike the debit and credit methods below.
		/// </summary>
		EntityResult<PaymentOperation> AddOperation(OperationType operation, decimal amount,
			long userId, string comment = null);
		
		EntityResult<PaymentOperation> AddDebitOperation(decimal amount, long userId, string comment = null);
		EntityResult<PaymentOperation> AddCreditOperation(decimal amount, long userId, string comment = null);

		/// <summary>
		/// The userId is nullable, so the query can be made without naming a user.
		/// </summary>
		EntityPagedResult<PaymentOperation> GetOperations(long? userId, string search, int skip, int take,
			Action<Orderable<PaymentOperation>> orderer = null, bool cached = false);

		#endregion
	}
}
