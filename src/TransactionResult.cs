/// <summary>
/// Lists purchase outcomes; Succesfull is 0 and so default(TransactionResult), which means an unset
/// result reads as success, and Unknown is last at 12.
/// </summary>
public enum TransactionResult
{
    Succesfull,
    DuplicateTransaction,
    ExistingPurchasePending,
    InvalidPurchase,
    NoInternet,
    NotInitialized,
    PaymentDeclined,
    ProductUnavailable,
    PurchasingUnavailable,
    SaveFailed,
    SignatureInvalid,
    UserCanceled,
    Unknown
}
