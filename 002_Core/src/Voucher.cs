/*
 * Sorts voucher nodes into the application's active, available and expired lists and reports the
 * status of a single voucher. Both paths first run ValidateVoucher, which rejects force-expired
 * vouchers, IDs flagged as time-tampered, and vouchers whose stored last-displayed time is not
 * before now. It records the current UTC time for each voucher that passes.
 * PopulateVoucherDataLists clears the three lists, then routes each valid voucher by its Expiry
 * value and optional Ticket.Timeout tag, saving timed-out vouchers through the NodeStore and
 * returning them. GetVoucherStatus applies similar checks to one node in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Core
{
	public static class Voucher
	{
		public enum VoucherStatus
		{
			/// <summary>
			/// active is 0 and the rest follow in order, so none is 4.
			/// </summary>
			active = 0,
			available,
			expired,
			invalid,
            /// <summary>
            /// reserved status for data no risk
            /// </summary>
			none
		}
		// 1.basic info validation
		// 2.check if ticket in ignore list
		// 3.check last displayed time
		public static bool ValidateVoucher(Node.Voucher voucher, CoreApplication app)
		{
			// 1.basic info validation
			if (voucher.ForceExpired)
			{
				// remember force ticket expired
				app.ListExpiredVouchers.Add(voucher);
				// Rejected vouchers still end up in the expired list, which
				// PopulateVoucherDataLists has just cleared.
				return false;
			}
			else if (app.VouchersTimeTampered.Contains(voucher.ID))
			{
				// 2.check if ticket in ignore list
				// remember time tampered ticket expired
				app.ListExpiredVouchers.Add(voucher);
				return false;
			}
			else
			{
				// 3.check last displayed time
				// get ticket last view date

				if (app.TicketsLastDisplayed.ContainsKey(voucher.ID))
				{
					string strLastUseDateTime = app.TicketsLastDisplayed[voucher.ID];
					DateTime lastDisplay = strLastUseDateTime.ToUTCDateTime().ToUniversalTime();

					// last view time within time bound
					if (lastDisplay < DateTime.UtcNow)
					{
						voucher.LastDisplayed = DateTime.UtcNow;
					}
					else
					{
						// last view time lies in the future
						app.VouchersTimeTampered.Add(voucher.ID);
						app.ListExpiredVouchers.Add(voucher);
						return false;
					}
				}
				else
				{
					voucher.LastDisplayed = DateTime.UtcNow;
				}

				// write last displayed time
				app.TicketsLastDisplayed[voucher.ID] = voucher.LastDisplayed.ToString("u");

				return true;
			}
		}

		/// <summary>
		/// Returns only the vouchers that timed out during this pass; every valid voucher also
		/// lands in one of the app lists.
		/// </summary>
		public static List<Node.Voucher> PopulateVoucherDataLists(IEnumerable<INode> listVouchers, NodeStore nodeStore, CoreApplication app)
		{
			app.ListActiveVouchers.Clear();
			app.ListAvailableVouchers.Clear();
			app.ListExpiredVouchers.Clear();
			var listTimedOutVouchersToExpire = new List<Node.Voucher>();
			listVouchers.ForEach((ticket) =>
			{

				var voucher = (Node.Voucher)ticket;

				var isVoucherValid = true;
				isVoucherValid = ValidateVoucher(voucher, app);

				// Returning from the lambda skips to the next voucher.
				if (!isVoucherValid) return; // continue jump to next iteration

				string strVoucherExpiry = string.Empty;
				if (!string.IsNullOrEmpty(voucher["Expiry"]))
				{
					strVoucherExpiry = voucher["Expiry"];
				}

				if (!string.IsNullOrWhiteSpace(strVoucherExpiry))
				{
					DateTime dtVoucherExpiry = strVoucherExpiry.ToUTCDateTime().ToUniversalTime();

					// active vouchers
					if (dtVoucherExpiry > DateTime.UtcNow)
					{
						if (voucher.Tags.ContainsKey("Ticket.Timeout"))
						{
							DateTime dtVoucherTimeout = ticket.Tags["Ticket.Timeout"].ToUTCDateTime().ToUniversalTime();
							// Once the timeout has passed, Expiry becomes the timeout time,
							// Activated becomes now, and the Timeout reason tag is added; the
							// voucher is then saved and marked expired.
							if (dtVoucherTimeout < DateTime.UtcNow)
							{
								//Get voucher timeout time
								voucher.Expiry = dtVoucherTimeout;
								voucher.Activated = DateTime.UtcNow;
								voucher.SetTag("Ticket.ExpiryReason", "Timeout");
								nodeStore.Update(voucher);
								app.ListExpiredVouchers.Add(voucher);
								listTimedOutVouchersToExpire.Add(voucher);
							}
							else
							{
								app.ListActiveVouchers.Add(voucher);
							}
						}
						else
						{
							app.ListActiveVouchers.Add(voucher);
						}
					}
					else if (dtVoucherExpiry < DateTime.UtcNow) // expired voucher
					{
						app.ListExpiredVouchers.Add(voucher);
					}
				}
				else
				{
					// With no Expiry, a voucher is available unless its timeout has already
					// passed.
					if (voucher.Tags.ContainsKey("Ticket.Timeout"))
					{
						DateTime dtVoucherTimeout = ticket.Tags["Ticket.Timeout"].ToUTCDateTime().ToUniversalTime();
						if (dtVoucherTimeout < DateTime.UtcNow)
						{
							//Get voucher timeout time
							voucher.Expiry = dtVoucherTimeout;
							voucher.Activated = DateTime.UtcNow;
							voucher.SetTag("Ticket.ExpiryReason", "Timeout");
							nodeStore.Update(voucher);
							app.ListExpiredVouchers.Add(voucher);
							listTimedOutVouchersToExpire.Add(voucher);
						}
						else
						{
							app.ListAvailableVouchers.Add(voucher);
						}
					}
					else
					{
						app.ListAvailableVouchers.Add(voucher);
					}
				}
			});
			return listTimedOutVouchersToExpire;
		}

		public static VoucherStatus GetVoucherStatus(INode node, CoreApplication app)
		{
			// Non-voucher nodes are invalid, and vouchers with null Tags get none before any
			// validation runs.
			if (!(node is Node.Voucher voucher)) return VoucherStatus.invalid;

			if (voucher.Tags == null)
			{
				return VoucherStatus.none;
			}

			if (!ValidateVoucher(voucher, app))
			{
				return VoucherStatus.invalid;
			}

			// Order matters: a voucher with no Expiry whose timeout has passed is expired, not
			// available. Any other voucher with no Expiry is available, and one with Expiry at or
			// before now is expired; here an expiry equal to now counts as expired.
			if (IsTimedOutVoucherExpired(voucher))
			{
				return VoucherStatus.expired;
			}

			if (IsNoTimedOutVoucherAvailable(voucher))
			{
				return VoucherStatus.available;
			}

			if (IsVoucherExpired(voucher))
			{
				return VoucherStatus.expired;
			}

			return VoucherStatus.active;
		}

		static bool IsTimedOutVoucherExpired(INode voucherNode)
		{
			if (voucherNode.Tags.ContainsKey("Ticket.Timeout"))
			{
				DateTime dtVoucherTimeout = voucherNode.Tags["Ticket.Timeout"].ToUTCDateTime().ToUniversalTime();
				if (dtVoucherTimeout <= DateTime.UtcNow)
				{
					return true;
				}
			}
			return false;
		}

		static bool IsVoucherExpired(INode voucherNode)
		{
			string strVoucherExpiry = string.IsNullOrEmpty(voucherNode["Expiry"]) ? string.Empty : voucherNode["Expiry"];
			if (!string.IsNullOrWhiteSpace(strVoucherExpiry))
			{
				DateTime dtVoucherExpiry = strVoucherExpiry.ToUTCDateTime().ToUniversalTime();
				if (dtVoucherExpiry <= DateTime.UtcNow)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when Expiry is empty or whitespace, meaning the voucher has no expiry yet.
		/// </summary>
		static bool IsNoTimedOutVoucherAvailable(INode voucherNode)
		{
			string strVoucherExpiry = string.IsNullOrEmpty(voucherNode["Expiry"]) ? string.Empty : voucherNode["Expiry"];
			if (string.IsNullOrWhiteSpace(strVoucherExpiry))
			{
				return true;
			}

			return false;
		}
	}
}
