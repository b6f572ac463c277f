using System;

namespace Core
{
    /// <summary>
    /// What a Node.Iterator expands to in a list: the vouchers in one state, the wallet items, or
    /// (the "No..." kinds) its own content shown only when there is nothing of that kind. Stored
    /// on the node by name (see Node.Iterator.IteratorType).
    /// </summary>
    public enum IteratorType
    {
        ActiveVouchers,
        AvailableVouchers,
        ExpiredVouchers,
        NoVouchers,
        NoActiveVouchers,
        NoAvailableVouchers,
        NoActiveOrAvailableVouchers,
        NoExpiredVouchers,
        SecureWalletItems,
        NoSecureWalletItems,
        TicketTransferAvailable,
        NoTicketTransferAvailable
    }

    /// <summary>
    /// How a flash pass ticket shows its changing watermark (see Utilities.GenerateWatermark): a
    /// word, a word on two colours (first or second word list), or a number.
    /// </summary>
    public enum FlashType
    {
        Basic,
        TwoTone,
        TwoTone_Gen2,
        MidelixNumeric,
        TwoTone_Numeric
    }
}
