using System;

/// <summary>
/// An implementation of a ticket that has to be shown to the user.
/// </summary>
[Serializable]
public class URTicket
{
   /// <summary>
   /// Public fields so that Unity serialization stores both values.
   /// </summary>
   public long CompletedTimestamp;
   public bool HasShownReceivedEffect;
}
