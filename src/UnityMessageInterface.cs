/*
 * Receives native store, AppsFlyer and application messages as strings on a Unity component and
 * queues them in a static list shared by all instances. Each receiver method only appends to the
 * queue; ProcessMessages later takes the oldest message and dispatches it to AppstoreInterface or
 * AppsFlyerInterface by type. Only one message is handled per ProcessMessages call, so a burst of
 * messages drains over several calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Object name must stay this
public class UnityMessageInterface : MonoBehaviour
{
    private enum MessageType
    {
        ProductRequestError,
        ProductsReceived,
        TransactionComplete,
        TransactionCancelled,
        TransactionFailed,
        TransactionRemoved,
        RecordTransaction,
        ApplicationMessage,
        AppsFlyerMessage
    };

    /// <summary>
    /// Pairs a message type with the raw string received.
    /// </summary>
    private class UnityMessage
    {
        public UnityMessage(MessageType type, string messageString)
        {
            Type = type;
            String = messageString;
        }

        public string String { get; private set; }

        public MessageType Type { get; private set; }
    }

    // We need to be seperately told this natively incase they haven't enabled IAP possibility to avoid
    // us making multiple product requests
    public static bool AppStoreProductsReceived { get; set; }

    /// <summary>
    /// First-in first-out queue: receivers add at the end and NextMessage takes from index 0.
    /// </summary>
    private static readonly List<UnityMessage> Messages = new List<UnityMessage>();

    /// <summary>
    /// Returns null when the queue is empty, which makes ProcessMessages do nothing.
    /// </summary>
    private static UnityMessage NextMessage()
    {
        if (Messages.Count > 0)
        {
            // Remove finds this same object at index 0, so the oldest entry is the one taken out.
            UnityMessage message = Messages[0];
            Messages.Remove(message);
            return message;
        }

        else
        {
            return null;
        }
    }

    /// <summary>
    /// Receivers only enqueue; the matching handler runs later from ProcessMessages.
    /// </summary>
    public void AppsFlyerMessage(string message)
    {
        Messages.Add(new UnityMessage(MessageType.AppsFlyerMessage, message));
    }

    public void ProductRequestError(string errorString)
    {
        Messages.Add(new UnityMessage(MessageType.ProductRequestError, errorString));
    }

    public void ProductsReceived(string products)
    {
        // Set on arrival, before the queued message is processed, so readers see it immediately.
        AppStoreProductsReceived = true;

        Messages.Add(new UnityMessage(MessageType.ProductsReceived, products));
    }

    public void TransactionComplete(string product)
    {
        Messages.Add(new UnityMessage(MessageType.TransactionComplete, product));        
    }

    public void TransactionCancelled(string error)
    {
        Messages.Add(new UnityMessage(MessageType.TransactionCancelled, error));
    }

    public void TransactionFailed(string error)
    {
        Messages.Add(new UnityMessage(MessageType.TransactionFailed, error));
    }

    public void TransactionRemoved(string product)
    {
        Messages.Add(new UnityMessage(MessageType.TransactionRemoved, product));
    }

    public void RecordTransaction(string transaction)
    {
        Messages.Add(new UnityMessage(MessageType.RecordTransaction, transaction));        
    }

    public void ApplicationMessage(string message)
    {
        Messages.Add(new UnityMessage(MessageType.ApplicationMessage, message));
    }

    public void ProcessMessages(bool forLevel)
    {
        UnityMessage message = NextMessage();
        if (message != null)
        {
            switch (message.Type)
            {
                case MessageType.ProductsReceived:
                        AppstoreInterface.ProductsReceivedCallback(message.String);
                    break;
                case MessageType.ProductRequestError:
                        AppstoreInterface.ProductRequestErrorCallback(message.String);
                    break;
                case MessageType.TransactionCancelled:
                        AppstoreInterface.TransactionCancelledCallback(message.String);
                    break;
                case MessageType.TransactionFailed:
                        AppstoreInterface.TransactionFailedCallback(message.String);
                    break;
                case MessageType.TransactionComplete:
                        AppstoreInterface.TransactionCompleteCallback(message.String);
                    break;
                // AppsFlyer messages go to the device identifier callback.
                case MessageType.AppsFlyerMessage:
                        AppsFlyerInterface.DeviceIdentifierReceivedCallback(message.String);
                    break;
                // TransactionRemoved, RecordTransaction and ApplicationMessage land here and are
                // dropped once dequeued.
                default:
                    {
                            // We are ignoring this for now.
                    }
                    break;
            }
        }
    }
}
