// Replacement for the old storage client SDK (Microsoft.WindowsAzure.StorageClient and
// CloudStorageAccount), which no registry serves: only the members this project calls, each handing
// its work on to Azure.Storage.Queues, so it runs against any queue service, Azurite here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Azure.Storage.Queues;
using Azure.Storage.Queues.Models;

namespace Microsoft.WindowsAzure.StorageClient
{
    [Flags]
    public enum MessageUpdateFields { Visibility = 1, Content = 2 }

    public class CloudQueueMessage
    {
        private string content;

        public CloudQueueMessage(string content) { this.content = content; }

        internal CloudQueueMessage(QueueMessage message) : this(message.Body.ToString())
        {
            Id = message.MessageId;
            PopReceipt = message.PopReceipt;
        }

        internal CloudQueueMessage(PeekedMessage message) : this(message.Body.ToString()) { Id = message.MessageId; }

        public string AsString { get { return content; } }
        public string Id { get; private set; }
        public string PopReceipt { get; internal set; }

        public void SetMessageContent(string content) { this.content = content; }
    }

    public class CloudQueueClient
    {
        private readonly string connectionString;

        internal CloudQueueClient(string connectionString) { this.connectionString = connectionString; }

        public CloudQueue GetQueueReference(string queueName)
        {
            return new CloudQueue(new QueueClient(connectionString, queueName));
        }
    }

    public class CloudQueue
    {
        private readonly QueueClient client;

        internal CloudQueue(QueueClient client) { this.client = client; }

        /// <summary>Sent by SetMetadata, filled by FetchAttributes.</summary>
        public IDictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Runs the work, calls the callback once it is done and hands back its task as the
        /// IAsyncResult, so End gives the work's result or throws the service's error.
        /// </summary>
        private static IAsyncResult Begin(Func<Task<object>> work, AsyncCallback callback, object state)
        {
            var completion = new TaskCompletionSource<object>(state);
            Task.Run(work).ContinueWith(task =>
            {
                if (task.IsFaulted) completion.SetException(task.Exception.InnerExceptions);
                else completion.SetResult(task.Result);
                callback?.Invoke(completion.Task);
            });
            return completion.Task;
        }

        /// <summary>
        /// A failed call rethrows the Azure.Storage.Queues error, such as RequestFailedException,
        /// where the old client threw StorageClientException.
        /// </summary>
        private static object End(IAsyncResult result) { return ((Task<object>)result).GetAwaiter().GetResult(); }

        public IAsyncResult BeginAddMessage(CloudQueueMessage message, AsyncCallback callback, object state)
        {
            // The text is sent as is; the old client base64-encoded message content by default.
            return Begin(async () => await client.SendMessageAsync(message.AsString), callback, state);
        }
        public void EndAddMessage(IAsyncResult result) { End(result); }
        public void AddMessage(CloudQueueMessage message) { EndAddMessage(BeginAddMessage(message, null, null)); }

        public IAsyncResult BeginClear(AsyncCallback callback, object state)
        {
            return Begin(async () => await client.ClearMessagesAsync(), callback, state);
        }
        public void EndClear(IAsyncResult result) { End(result); }

        public IAsyncResult BeginCreate(AsyncCallback callback, object state)
        {
            return Begin(async () => await client.CreateAsync(), callback, state);
        }
        public void EndCreate(IAsyncResult result) { End(result); }

        public IAsyncResult BeginCreateIfNotExist(AsyncCallback callback, object state)
        {
            return Begin(async () => (object)(await client.CreateIfNotExistsAsync() != null), callback, state);
        }
        public bool EndCreateIfNotExist(IAsyncResult result) { return (bool)End(result); }

        public IAsyncResult BeginSetMetadata(AsyncCallback callback, object state)
        {
            return Begin(async () => await client.SetMetadataAsync(Metadata), callback, state);
        }
        public void EndSetMetadata(IAsyncResult result) { End(result); }

        public IAsyncResult BeginDelete(AsyncCallback callback, object state)
        {
            return Begin(async () => await client.DeleteAsync(), callback, state);
        }
        public void EndDelete(IAsyncResult result) { End(result); }

        public IAsyncResult BeginExists(AsyncCallback callback, object state)
        {
            return Begin(async () => (object)(await client.ExistsAsync()).Value, callback, state);
        }
        public bool EndExists(IAsyncResult result) { return (bool)End(result); }

        public IAsyncResult BeginFetchAttributes(AsyncCallback callback, object state)
        {
            // Only Metadata is filled; the old client's FetchAttributes also read the approximate
            // message count.
            return Begin(async () => Metadata = (await client.GetPropertiesAsync()).Value.Metadata, callback, state);
        }
        public void EndFetchAttributes(IAsyncResult result) { End(result); }

        public IAsyncResult BeginGetMessage(AsyncCallback callback, object state)
        {
            return Begin(async () => (await client.ReceiveMessagesAsync(1)).Value.Select(m => new CloudQueueMessage(m)).FirstOrDefault(), callback, state);
        }
        public CloudQueueMessage EndGetMessage(IAsyncResult result) { return (CloudQueueMessage)End(result); }

        public IAsyncResult BeginGetMessages(int messageCount, AsyncCallback callback, object state)
        {
            return Begin(async () => (await client.ReceiveMessagesAsync(messageCount)).Value.Select(m => new CloudQueueMessage(m)).ToList(), callback, state);
        }
        public IEnumerable<CloudQueueMessage> EndGetMessages(IAsyncResult result) { return (IEnumerable<CloudQueueMessage>)End(result); }
        public IEnumerable<CloudQueueMessage> GetMessages(int messageCount) { return EndGetMessages(BeginGetMessages(messageCount, null, null)); }

        public IAsyncResult BeginPeekMessage(AsyncCallback callback, object state)
        {
            return Begin(async () => (await client.PeekMessagesAsync(1)).Value.Select(m => new CloudQueueMessage(m)).FirstOrDefault(), callback, state);
        }
        public CloudQueueMessage EndPeekMessage(IAsyncResult result) { return (CloudQueueMessage)End(result); }

        public IAsyncResult BeginPeekMessages(int messageCount, AsyncCallback callback, object state)
        {
            return Begin(async () => (await client.PeekMessagesAsync(messageCount)).Value.Select(m => new CloudQueueMessage(m)).ToList(), callback, state);
        }
        public IEnumerable<CloudQueueMessage> EndPeekMessages(IAsyncResult result) { return (IEnumerable<CloudQueueMessage>)End(result); }

        public IAsyncResult BeginDeleteMessage(CloudQueueMessage message, AsyncCallback callback, object state)
        {
            return BeginDeleteMessage(message.Id, message.PopReceipt, callback, state);
        }
        public IAsyncResult BeginDeleteMessage(string messageId, string popReceipt, AsyncCallback callback, object state)
        {
            return Begin(async () => await client.DeleteMessageAsync(messageId, popReceipt), callback, state);
        }
        public void EndDeleteMessage(IAsyncResult result) { End(result); }
        public void DeleteMessage(string messageId, string popReceipt) { EndDeleteMessage(BeginDeleteMessage(messageId, popReceipt, null, null)); }

        /// <summary>Sends the message's content as it is when the update runs; the message takes the new pop receipt.</summary>
        public IAsyncResult BeginUpdateMessage(CloudQueueMessage message, TimeSpan visibilityTimeout, MessageUpdateFields updateFields, AsyncCallback callback, object state)
        {
            return Begin(async () => message.PopReceipt = (await client.UpdateMessageAsync(message.Id, message.PopReceipt,
                updateFields.HasFlag(MessageUpdateFields.Content) ? message.AsString : null, visibilityTimeout)).Value.PopReceipt, callback, state);
        }
        public void EndUpdateMessage(IAsyncResult result) { End(result); }
    }
}

namespace Microsoft.WindowsAzure
{
    using Microsoft.WindowsAzure.StorageClient;

    public class CloudStorageAccount
    {
        private static Action<string, Func<string, bool>> settingPublisher;
        private string connectionString;

        public static void SetConfigurationSettingPublisher(Action<string, Func<string, bool>> configurationSettingPublisher)
        {
            settingPublisher = configurationSettingPublisher;
        }

        /// <summary>
        /// Asks the publisher for the setting. The setter it is handed takes the first value; after
        /// that it returns true only for the value the account already has, since an account cannot
        /// take another in place.
        /// </summary>
        public static CloudStorageAccount FromConfigurationSetting(string settingName)
        {
            var account = new CloudStorageAccount();
            // Without SetConfigurationSettingPublisher first, settingPublisher is null and this
            // throws NullReferenceException, where the old account threw
            // InvalidOperationException.
            settingPublisher(settingName, value =>
            {
                if (account.connectionString == null) account.connectionString = value;
                return account.connectionString == value;
            });
            return account;
        }

        public CloudQueueClient CreateCloudQueueClient() { return new CloudQueueClient(connectionString); }
    }
}
