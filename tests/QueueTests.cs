/*
 * Drives the F# async queue helpers against the game's storage account, blocking on each step.
 * Every test works on its own freshly named queue, so messages from one test never reach another.
 */
using System;
using System.Linq;
using FsAzureHelper;
using Microsoft.FSharp.Control;
using Microsoft.WindowsAzure.StorageClient;
using WordGridGame;
using Xunit;

public class QueueTests
{
    /// <summary>
    /// F# asyncs are cold, so nothing reaches the queue until this blocks on the work.
    /// </summary>
    static T Run<T>(FSharpAsync<T> work) => FSharpAsync.RunSynchronously(work, null, null);

    static CloudQueue NewQueue(bool create = true)
    {
        // The "N" format gives 32 lowercase hex digits without hyphens, which fits queue naming
        // rules.
        CloudQueue queue = Game.storageAccount.CreateCloudQueueClient().GetQueueReference("test-" + Guid.NewGuid().ToString("N"));
        if (create) Run(queue.CreateAsync());
        return queue;
    }

    static CloudQueue QueueWith(params string[] contents)
    {
        CloudQueue queue = NewQueue();
        foreach (string content in contents) Run(FsAzureHelpers.AddMessage(queue, new CloudQueueMessage(content)));
        return queue;
    }

    [Fact]
    public void CreateExistsClearDelete()
    {
        CloudQueue queue = NewQueue(create: false);
        Assert.False(Run(queue.ExistsAsync()));
        // The first call reports creation and the second finds the queue already there.
        Assert.True(Run(queue.CreateIfNotExistsAsync()));
        Assert.False(Run(queue.CreateIfNotExistsAsync()));
        Assert.True(Run(queue.ExistsAsync()));
        Run(FsAzureHelpers.AddMessage(queue, new CloudQueueMessage("gone")));
        Run(queue.Clear());
        Assert.Null(Run(queue.PeekAsyncMessage()));
        Run(queue.DeleteAsync());
        Assert.False(Run(queue.ExistsAsync()));
    }

    [Fact]
    public void MetadataIsSetAndFetched()
    {
        string name = "test-" + Guid.NewGuid().ToString("N");
        CloudQueue queue = Game.storageAccount.CreateCloudQueueClient().GetQueueReference(name);
        Run(queue.CreateAsync());
        queue.Metadata["owner"] = "wordgrid";
        Run(queue.SetMetadataAsync());
        CloudQueue other = Game.storageAccount.CreateCloudQueueClient().GetQueueReference(name);
        // A second reference sees the metadata only after fetching attributes.
        Run(other.FetchAttributesAsync());
        Assert.Equal("wordgrid", other.Metadata["owner"]);
    }

    [Fact]
    public void AddedMessageArrives()
    {
        Assert.Equal("hello", Run(QueueWith("hello").GetAsyncMessage()).AsString);
    }

    [Fact]
    public void GetOneThenMany()
    {
        // An empty queue yields null rather than throwing.
        Assert.Null(Run(NewQueue().GetAsyncMessage()));
        CloudQueue queue = QueueWith("a", "b", "c");
        CloudQueueMessage first = Run(queue.GetAsyncMessage());
        Assert.Equal("a", first.AsString);
        // The received "a" is now hidden, so a batch of up to 32 returns only b and c, in
        // insertion order.
        Assert.Equal(new[] { "b", "c" }, Run(queue.GetMessagesAsync(32)).Select(m => m.AsString));
    }

    [Fact]
    public void PeekedMessagesStay()
    {
        CloudQueue queue = QueueWith("a", "b");
        Assert.Equal("a", Run(queue.PeekAsyncMessage()).AsString);
        Assert.Equal(2, Run(queue.PeekMessagesAsync(32)).Count());
        // Peeking hides nothing, so both messages can still be received.
        Assert.Equal(2, Run(queue.GetMessagesAsync(32)).Count());
    }

    [Fact]
    public void DeleteByMessageAndByReceipt()
    {
        CloudQueue queue = QueueWith("a", "b");
        var messages = Run(queue.GetMessagesAsync(32)).ToArray();
        Run(queue.DeleteMessageAsync(messages[0]));
        Run(queue.DeleteMessageAsync(messages[1].Id, messages[1].PopReceipt));
        // A second delete of the same message fails, whichever form is used.
        Assert.ThrowsAny<Exception>(() => Run(queue.DeleteMessageAsync(messages[0])));
        Assert.ThrowsAny<Exception>(() => Run(queue.DeleteMessageAsync(messages[1].Id, messages[1].PopReceipt)));
    }

    [Fact]
    public void UpdateChangesContentAndVisibility()
    {
        CloudQueue queue = QueueWith("old");
        CloudQueueMessage message = Run(queue.GetAsyncMessage());
        // The update is only built here. The content set next still reaches the queue when it
        // runs, and a zero visibility makes the message receivable again at once.
        FSharpAsync<Microsoft.FSharp.Core.Unit> update = queue.UpdateMessageAsync(message, TimeSpan.Zero, MessageUpdateFields.Content | MessageUpdateFields.Visibility);
        message.SetMessageContent("new");
        Run(update);
        Assert.Equal("new", Run(queue.GetAsyncMessage()).AsString);
    }
}
