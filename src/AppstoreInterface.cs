/*
 * Callbacks that UnityMessageInterface.ProcessMessages calls for App Store product and transaction
 * messages; each takes the message string and does nothing with it.
 */
using KingdomsClient;

public static class AppstoreInterface
{
    public static void ProductsReceivedCallback(string s)
    {
    }

    public static void ProductRequestErrorCallback(string s)
    {
    }

    public static void TransactionCompleteCallback(string s)
    {
    }

    public static void TransactionCancelledCallback(string s)
    {
    }

    public static void TransactionFailedCallback(string s)
    {
    }
}
