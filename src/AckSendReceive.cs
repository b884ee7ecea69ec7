/*
 * Sends and receives text messages reliably over an unreliable send function. Each outgoing
 * message gets a "Msg <id>" header line and waits in an ID-sorted queue. Update resends it until
 * ReceiveMessage gets a matching "Ack <id>" or the retries run out. Every incoming "Msg" is
 * acknowledged, but its body is returned only when its ID is not below the next expected one.
 * Update must be called regularly with elapsed time, because only Update drives delayed first
 * sends and resends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class AckSendReceive
{
    public delegate void SendCompleteCallback();
    public delegate void SendPackageFuction(int id, string package);

    class QueuedMessage
    {
        public string Content;
        public int MessageID;
        public SendCompleteCallback SendCompleteCallback;
        public float DelayToSend;
        public float DelayToResend;
        public int RemainingResendAttempts;
    }

    /// <summary>
    /// A message is sent once and then resent up to this many times. The resend that brings the
    /// count to 0 also drops the message, without calling its callback.
    /// </summary>
    private const int MaximumResendAttempts = 5;

    /// <summary>
    /// Keyed by message ID, so the first entry has the lowest unacknowledged ID. IDs only grow
    /// until Reset, so that entry is also the oldest.
    /// </summary>
    private readonly SortedDictionary<int, QueuedMessage> m_queuedMessages;
    private readonly int m_id;
    private readonly float m_resendDelay;
    private readonly SendPackageFuction m_sendPackageFuction;
    private int m_nextOutgoingMessageID;
    private int m_nextIncomingMessageID;

    public AckSendReceive(int id, float resendDelay, int baseSendDelay, int randomSendDelay, SendPackageFuction sendPackageFunction)
    {
        m_id = id;
        m_resendDelay = resendDelay;
        m_sendPackageFuction = sendPackageFunction;
        m_nextIncomingMessageID = 0;
        m_queuedMessages = new SortedDictionary<int, QueuedMessage>();

        // Seconds since the Unix epoch, truncated to int. It is refreshed on every actual send.
        LastOrderSent = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        LastMessageID = -1;
    }

    public int LastMessageID { get; private set; }

    private string MessageInProgress
    {
        get
        {
            return m_queuedMessages.Count > 0 ? m_queuedMessages.First().Content : null;
        }
    }

    public bool HasMessageInProgress
    {
        get
        {
            return m_queuedMessages.Count > 0;
        }
    }

    /// <summary>
    /// True while anything is queued, unless the full text of the lowest-ID message, header
    /// included, contains "Metrics".
    /// </summary>
    public bool HasBlockingMessageInProgress
    {
        get
        {
            return m_queuedMessages.Count > 0 && !MessageInProgress.Contains("Metrics");
        }
    }

    public int LastOrderSent { get; private set; }

    /// <summary>
    /// A send or resend happens on the first call that finds its timer already at or below 0. For
    /// example, with resendDelay 2 and deltaTime 1, the resend goes out on the third call after the
    /// previous send.
    /// </summary>
    public void Update(float deltaTime)
    {
        // Removals wait until after the loop, because removing from a SortedDictionary while
        // enumerating its keys throws.
        List<int> messagesToRemove = new List<int>();
        foreach (int messageID in m_queuedMessages.Keys)
        {
            if (m_queuedMessages[messageID].DelayToSend > 0)
            {
                m_queuedMessages[messageID].DelayToSend -= deltaTime;
                // This is the first send of a delayed message. It arms the resend timer and does
                // not use up a resend attempt.
                if (m_queuedMessages[messageID].DelayToSend <= 0)
                {
                    m_queuedMessages[messageID].DelayToResend = m_resendDelay;
                    LastOrderSent = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                    m_sendPackageFuction(m_id, m_queuedMessages[messageID].Content);
                }
            }
            else
            {
                if (m_queuedMessages[messageID].DelayToResend > 0)
                {
                    m_queuedMessages[messageID].DelayToResend -= deltaTime;
                }
                else
                {
                    m_queuedMessages[messageID].DelayToResend = m_resendDelay;
                    LastOrderSent = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);

                    m_sendPackageFuction(m_id, m_queuedMessages[messageID].Content);
                    m_queuedMessages[messageID].RemainingResendAttempts--;
                    if (m_queuedMessages[messageID].RemainingResendAttempts == 0)
                    {
                        messagesToRemove.Add(messageID);
                    }
                }
            }
        }

        foreach (int message in messagesToRemove)
        {
            m_queuedMessages.Remove(message);
        }
    }

    public string ReceiveMessage(string packagedMessage)
    {
        string messageType;
        int messageID;

        // Concatenating with string.Empty turns a null package into "". ReadLine then gives null
        // and Split throws, so every header that is missing, has one word or is not numeric ends
        // in null.
        StringReader stringReader = new StringReader(string.Empty + packagedMessage);
        try
        {
            string firstLine = stringReader.ReadLine();
            string[] words = firstLine.Split(' ');
            messageType = words[0];
            messageID = Int32.Parse(words[1]);
        }
        catch
        {
            return null;
        }

        if (messageType == "Msg")
        {
            // The reset happens before the ID check, so this ID 0 is accepted rather than dropped
            // as a repeat.
            if (packagedMessage.StartsWith("Msg 0\nConnect"))
            {
                Reset();
            }

            // The ack is sent before the duplicate check, so a repeat whose earlier ack was lost
            // still stops the peer's resends.
            m_sendPackageFuction(m_id, "Ack " + messageID);
            if (messageID < m_nextIncomingMessageID)
            {
                return null;
            }

            // Higher IDs skip ahead. If 3 is expected and 5 arrives, 5 is accepted and 6 becomes
            // expected, so a late 4 is acknowledged but dropped.
            m_nextIncomingMessageID = messageID + 1;
            return stringReader.ReadToEnd();
        }
        if (messageType == "Ack")
        {
            // Recorded for any acknowledged ID, even one that is no longer queued.
            LastMessageID = messageID;
            if (!m_queuedMessages.ContainsKey(messageID))
            {
                return null;
            }
            QueuedMessage removedQueuedMessage = m_queuedMessages[messageID];
            // Removed before the callback runs, so the callback sees a queue without this message.
            m_queuedMessages.Remove(messageID);
            if (removedQueuedMessage.SendCompleteCallback != null)
                removedQueuedMessage.SendCompleteCallback();
        }
        else
        {
        }
        return null;
    }

    /// <summary>
    /// Queues without sending; Update makes the first send after resendDelay. Returns the full
    /// package text, header included.
    /// </summary>
    public string AddMessageToRetryQueue(string message, SendCompleteCallback sendCompleteCallback = null)
    {
        // Initializers run in order, so Content uses the current ID and MessageID takes the same
        // value before the counter advances.
        QueuedMessage queuedMessage = new QueuedMessage
        {
            Content = "Msg " + m_nextOutgoingMessageID + "\n" + message,
            SendCompleteCallback = sendCompleteCallback,
            MessageID = m_nextOutgoingMessageID++,
            DelayToSend = m_resendDelay,
            DelayToResend = m_resendDelay,
            RemainingResendAttempts = MaximumResendAttempts,
        };

        m_queuedMessages.Add(queuedMessage.MessageID, queuedMessage);
        return queuedMessage.Content;
    }

    /// <summary>
    /// Sends at once and queues the message for resends; the result is always true.
    /// </summary>
    public bool SendMessage(string message, out int messageID, SendCompleteCallback sendCompleteCallback = null)
    {
        QueuedMessage queuedMessage = new QueuedMessage
        {
            Content = "Msg " + m_nextOutgoingMessageID + "\n" + message,
            SendCompleteCallback = sendCompleteCallback,
            MessageID = m_nextOutgoingMessageID++,
            DelayToSend = 0,
            DelayToResend = m_resendDelay,
            RemainingResendAttempts = MaximumResendAttempts,
        };

        messageID = queuedMessage.MessageID;
        m_queuedMessages.Add(queuedMessage.MessageID, queuedMessage);

        if (queuedMessage.DelayToSend <= 0)
        {
            LastOrderSent = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            m_sendPackageFuction(m_id, queuedMessage.Content);
        }

        return true;
    }

    /// <summary>
    /// Drops every queued message without calling callbacks and restarts both ID counters at 0.
    /// </summary>
    public void CancelMessageInProgress()
    {
        Reset();
    }

    private void Reset()
    {
        m_queuedMessages.Clear();
        m_nextIncomingMessageID = 0;
        m_nextOutgoingMessageID = 0;
    }
}
