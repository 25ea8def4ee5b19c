/*
 * Adapts the Begin/End asynchronous pairs of CloudQueue into F# Async values through
 * FSharpAsync.FromBeginEnd, so F# workflows can bind queue operations with let! or do!. Each
 * method builds one converter that forwards the tuple of extra arguments, callback and state to
 * the Begin call, and another that passes the IAsyncResult to the matching End call. The returned
 * async is cold: Begin runs only when the async is started or bound, and running the same value
 * twice issues the call twice. No state is shared between methods; each lambda captures only its
 * own queue instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.WindowsAzure.StorageClient;

namespace FsAzureHelper
{
    public static class FsAzureHelpers
    {
        /// <summary>
        /// The message goes through the single-argument FromBeginEnd overload, so the tuple holds
        /// it as Item1 with the callback as Item2 and the state as Item3. The trailing null is F#
        /// None for the cancel action, so no cancel hook is registered; every method below passes
        /// it the same way.
        /// </summary>
        public static FSharpAsync<Unit> AddMessage(this CloudQueue @this, CloudQueueMessage message)
        {
            return FSharpAsync.FromBeginEnd<CloudQueueMessage, Unit>(
                message,
                FSharpFunc<Tuple<CloudQueueMessage, AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginAddMessage(args.Item1, args.Item2, args.Item3)),
                FSharpFunc<IAsyncResult, Unit>.FromConverter(result => { @this.EndAddMessage(result); return null; }),
                null);
        }
        
        /// <summary>
        /// This takes no extra arguments, so it uses the zero-argument FromBeginEnd, whose tuple
        /// carries only the callback and state.
        /// </summary>
        public static FSharpAsync<Unit> Clear(this CloudQueue @this)
        {
            return FSharpAsync.FromBeginEnd<Unit>(
                FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginClear(args.Item1, args.Item2)),
                FSharpFunc<IAsyncResult, Unit>.FromConverter(result => { @this.EndClear(result); return null; }),
                null);
        }
        
        public static FSharpAsync<Unit> CreateAsync(this CloudQueue @this)
        {
            return FSharpAsync.FromBeginEnd<Unit>(
                FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginCreate(args.Item1, args.Item2)),
                FSharpFunc<IAsyncResult, Unit>.FromConverter(result => { @this.EndCreate(result); return null; }),
                null);
        }
        
        /// <summary>
        /// The bool from EndCreateIfNotExist is passed straight through as the async's result with
        /// no conversion.
        /// </summary>
        public static FSharpAsync<bool> CreateIfNotExistsAsync(this CloudQueue @this)
        {
            return FSharpAsync.FromBeginEnd<bool>(
                FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginCreateIfNotExist(args.Item1, args.Item2)),
                FSharpFunc<IAsyncResult, bool>.FromConverter(result => @this.EndCreateIfNotExist(result)),
                null);
        }
        
        /// <summary>
        /// No metadata argument is taken, so whatever metadata the CloudQueue instance holds when
        /// the async runs is what the Begin call sees.
        /// </summary>
        public static FSharpAsync<Unit> SetMetadataAsync(this CloudQueue @this)
        {
            return FSharpAsync.FromBeginEnd<Unit>(
                FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginSetMetadata(args.Item1, args.Item2)),
                FSharpFunc<IAsyncResult, Unit>.FromConverter(result => { @this.EndSetMetadata(result); return null; }),
                null);
        }
        
        public static FSharpAsync<Unit> DeleteAsync(this CloudQueue @this)
        {
            return FSharpAsync.FromBeginEnd<Unit>(
                FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginDelete(args.Item1, args.Item2)),
                FSharpFunc<IAsyncResult, Unit>.FromConverter(result => { @this.EndDelete(result); return null; }),
                null);
        }
        
        public static FSharpAsync<bool> ExistsAsync(this CloudQueue @this)
        {
            return FSharpAsync.FromBeginEnd<bool>(
                FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginExists(args.Item1, args.Item2)),
                FSharpFunc<IAsyncResult, bool>.FromConverter(result => @this.EndExists(result)),
                null);
        }
        
        /// <summary>
        /// The result is Unit, so fetched attributes are not returned through the async; they are
        /// read from the queue object after the async completes.
        /// </summary>
        public static FSharpAsync<Unit> FetchAttributesAsync(this CloudQueue @this)
        {
            return FSharpAsync.FromBeginEnd<Unit>(
                FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginFetchAttributes(args.Item1, args.Item2)),
                FSharpFunc<IAsyncResult, Unit>.FromConverter(result => { @this.EndFetchAttributes(result); return null; }),
                null);
        }
        
        /// <summary>
        /// Whatever EndGetMessage returns becomes the result unchanged; there is no null check
        /// here, so callers must handle an empty result themselves.
        /// </summary>
        public static FSharpAsync<CloudQueueMessage> GetAsyncMessage(this CloudQueue @this)
        {
            return FSharpAsync.FromBeginEnd<CloudQueueMessage>(
                FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginGetMessage(args.Item1, args.Item2)),
                FSharpFunc<IAsyncResult, CloudQueueMessage>.FromConverter(result => @this.EndGetMessage(result)),
                null);
        }
        
        /// <summary>
        /// The count is forwarded unchecked as Item1, so any limit on its range is enforced only by
        /// BeginGetMessages. For example, with a count of 5, the Begin call receives 5, the
        /// callback and the state.
        /// </summary>
        public static FSharpAsync<IEnumerable<CloudQueueMessage>> GetMessagesAsync(this CloudQueue @this, int count)
        {
            return FSharpAsync.FromBeginEnd<int, IEnumerable<CloudQueueMessage>>(
                count,
                FSharpFunc<Tuple<int, AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginGetMessages(args.Item1, args.Item2, args.Item3)),
                FSharpFunc<IAsyncResult, IEnumerable<CloudQueueMessage>>.FromConverter(
                    result => @this.EndGetMessages(result)),
                null);
        }
        
        /// <summary>
        /// The peek counterpart of GetAsyncMessage. It uses the same zero-argument pattern, and
        /// EndPeekMessage's value is passed through unchanged.
        /// </summary>
        public static FSharpAsync<CloudQueueMessage> PeekAsyncMessage(this CloudQueue @this)
        {
            return FSharpAsync.FromBeginEnd<CloudQueueMessage>(
                FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginPeekMessage(args.Item1, args.Item2)),
                FSharpFunc<IAsyncResult, CloudQueueMessage>.FromConverter(result => @this.EndPeekMessage(result)),
                null);
        }

        /// <summary>
        /// The count reaches BeginPeekMessages unchecked, in the same way it reaches
        /// BeginGetMessages in GetMessagesAsync.
        /// </summary>
        public static FSharpAsync<IEnumerable<CloudQueueMessage>> PeekMessagesAsync(this CloudQueue @this, int count)
        {
            return FSharpAsync.FromBeginEnd<int, IEnumerable<CloudQueueMessage>>(
                count,
                FSharpFunc<Tuple<int, AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginPeekMessages(args.Item1, args.Item2, args.Item3)),
                FSharpFunc<IAsyncResult, IEnumerable<CloudQueueMessage>>.FromConverter(
                    result => @this.EndPeekMessages(result)),
                null);
        }

        /// <summary>
        /// The overload that takes a message object uses the single-argument FromBeginEnd, with the
        /// message in Item1.
        /// </summary>
        public static FSharpAsync<Unit> DeleteMessageAsync(this CloudQueue @this,CloudQueueMessage message)
        {
            return FSharpAsync.FromBeginEnd<CloudQueueMessage, Unit>(
                 message,
                 FSharpFunc<Tuple<CloudQueueMessage, AsyncCallback, object>, IAsyncResult>.FromConverter(
                     args => @this.BeginDeleteMessage(args.Item1, args.Item2, args.Item3)),
                 FSharpFunc<IAsyncResult, Unit>.FromConverter(result => { @this.EndDeleteMessage(result); return null; }),
                 null);
        }

        /// <summary>
        /// The id and pop receipt go through the two-argument FromBeginEnd, so the tuple grows to
        /// four items in this order: messageId, popReceipt, callback, state. Swapping the two
        /// strings would still compile but would send the wrong values.
        /// </summary>
        public static FSharpAsync<Unit> DeleteMessageAsync(this CloudQueue @this, string messageId, string popReceipt)
        {
            return FSharpAsync.FromBeginEnd<string, string,Unit>(
                 messageId,
                 popReceipt,
                 FSharpFunc<Tuple<string,string,AsyncCallback, object>, IAsyncResult>.FromConverter(
                     args => @this.BeginDeleteMessage(args.Item1, args.Item2, args.Item3, args.Item4)),
                 FSharpFunc<IAsyncResult, Unit>.FromConverter(result => { @this.EndDeleteMessage(result); return null; }),
                 null);
        }

        /// <summary>
        /// The three-argument FromBeginEnd packs message, timeout, fields, callback and state into
        /// a five-item tuple. The items are read in exactly BeginUpdateMessage's parameter order,
        /// so any reordering here must be matched in the lambda.
        /// </summary>
        public static FSharpAsync<Unit> UpdateMessageAsync(this CloudQueue @this,CloudQueueMessage message, TimeSpan visibilityTimeout,MessageUpdateFields updateFields)
        {
            return FSharpAsync.FromBeginEnd<CloudQueueMessage,TimeSpan,MessageUpdateFields,Unit>(
                message,
                visibilityTimeout,
                updateFields,
                FSharpFunc<Tuple<CloudQueueMessage,TimeSpan,MessageUpdateFields,AsyncCallback, object>, IAsyncResult>.FromConverter(
                    args => @this.BeginUpdateMessage(args.Item1, args.Item2, args.Item3, args.Item4, args.Item5)),
                FSharpFunc<IAsyncResult, Unit>.FromConverter(result => { @this.EndUpdateMessage(result); return null; }),
                null);
        }
    }
}
