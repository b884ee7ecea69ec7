/*
 * Three static callbacks taking a message string; each has an empty body, so calling them has no
 * effect.
 */
using KingdomsClient;

public static class WindowsStoreInterface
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
}
