// Stand-in for the dictionary service behind the game's queues: reads requests from "lookup" (a
// header line, then one word a line), answers each on "results" with the same header and one
// "WORD true" or "WORD false" line a word, found without regard to case in a word list file
// (the first argument, else /usr/share/dict/words), and deletes the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FsAzureHelper;
using Microsoft.FSharp.Control;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.ServiceRuntime;
using Microsoft.WindowsAzure.StorageClient;

var words = new HashSet<string>(File.ReadLines(args.Length > 0 ? args[0] : "/usr/share/dict/words"), StringComparer.OrdinalIgnoreCase);
CloudStorageAccount.SetConfigurationSettingPublisher((name, setter) => setter(RoleEnvironment.GetConfigurationSettingValue(name)));
CloudQueueClient queueClient = CloudStorageAccount.FromConfigurationSetting("DataConnectionString").CreateCloudQueueClient();
CloudQueue lookup = queueClient.GetQueueReference("lookup");
CloudQueue results = queueClient.GetQueueReference("results");
foreach (CloudQueue queue in new[] { lookup, results })
{
    FSharpAsync.RunSynchronously(queue.CreateIfNotExistsAsync(), null, null);
}
while (true)
{
    List<CloudQueueMessage> requests = lookup.GetMessages(32).ToList();
    foreach (CloudQueueMessage request in requests)
    {
        string[] lines = request.AsString.Split('\n');
        IEnumerable<string> verdicts = lines.Skip(1).Select(word => word + " " + (words.Contains(word) ? "true" : "false"));
        results.AddMessage(new CloudQueueMessage(string.Join("\n", verdicts.Prepend(lines[0]))));
        lookup.DeleteMessage(request.Id, request.PopReceipt);
    }
    if (requests.Count == 0)
    {
        Thread.Sleep(100);
    }
}
