/*
 * Static helpers that map a query instance's Guid to an Excel list name and back, check an API
 * version string against the compiled-in one with optional message boxes, build an OData query
 * string, and run an async delegate to completion on the calling thread. RunSync depends on the
 * nested ExclusiveSynchronizationContext, which pumps posted callbacks on that thread until told
 * to stop, so await continuations come back to it.
 */
using Microsoft.Office.Interop.Excel;
using GarroLix.Contracts;
using GarroLix.Entities;
using GarroLix.Properties;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GarroLix.Utilities
{
    internal static class Helpers
    {
        /// <summary>
        /// Appends the Id in "N" format (32 hex digits, no hyphens or braces) to the prefix;
        /// GetIdFromListName reverses this.
        /// </summary>
        public static string CreateListNameByDataInfo(QueryInstance dataInfo)
        {
            //In XL the OData lists names only accept alphanumeric characters (letters, digits and underscore). 
            return $"{Constants.DataTablePrefix}{dataInfo.Id:N}";
        }

        /// <summary>
        /// A name lacking the prefix, or whose remainder is not exactly a 32-digit "N" Guid, yields
        /// Guid.Empty rather than an error.
        /// </summary>
        public static Guid GetIdFromListName(String listName)
        {
            if (listName == null) throw new System.ArgumentNullException(nameof(listName));

            if (listName.StartsWith(Constants.DataTablePrefix))
            {
                if (Guid.TryParseExact(listName.Substring(Constants.DataTablePrefix.Length), "N", out Guid id))
                {
                    return id;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Only a higher target major version returns false; a higher minor version alone just
        /// warns. With current 1.2, target 1.3 warns and returns true, while target 2.0 shows the
        /// error and returns false. Messages appear only when showMessage is true, and malformed
        /// strings make the Version constructor throw.
        /// </summary>
        public static bool CheckVersion(String version, bool showMessage)
        {
            if (String.IsNullOrWhiteSpace(version)) throw new System.ArgumentNullException(nameof(version));
            var current = new Version(Constants.CurrentApiVersion);
            var target = new Version(version);


            if (current.Major < target.Major)
            {
                if (showMessage)
                {
                    MessageBox.Show(Resources.RES_InvalidVersion,
                    Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>()?.Product,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return false;
            }

            if (target.Minor > current.Minor && showMessage)
            {
                MessageBox.Show(Resources.RES_WarningNewVersion,
                Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>()?.Product,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return true;
        }

        /// <summary>
        /// For ("a,b", "x eq 1", "$top=5") the result is "$select=a,b&amp;$filter=x eq
        /// 1&amp;$top=5&amp;$count=true"; a null or empty filter drops its segment, and $count=true
        /// is always appended.
        /// </summary>
        public static String BuildODataQuery(String selectFields, String filterFields, params String[] otherFields)
        {
            if (String.IsNullOrWhiteSpace(selectFields)) throw new System.ArgumentNullException(nameof(selectFields));

            selectFields = $"$select={selectFields}";
            var otherFieldsExt = "";

            if (!String.IsNullOrWhiteSpace(filterFields))
            {
                filterFields = $"&$filter={filterFields}";
            }

            if (otherFields.Length > 0)
            {
                otherFieldsExt = $"&{String.Join("&", otherFields)}";
            }

            return $"{selectFields}{filterFields}{otherFieldsExt}&$count=true";
        }

        public static T RunSync<T>(Func<Task<T>> task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));

            var oldContext = SynchronizationContext.Current;
            var newContext = new ExclusiveSynchronizationContext();
            // Installed before the delegate starts, so each await inside it captures this context
            // and posts its continuation to the loop below.
            SynchronizationContext.SetSynchronizationContext(newContext);

            T ret = default(T);
            // The lambda is async void, so failures are recorded in InnerException for the loop to
            // rethrow; the finally queues the stop request only after ret is set or the error is
            // recorded.
            newContext.Post(async (_) =>
            {
                try
                {
                    ret = await task();
                }
                catch (Exception e)
                {
                    newContext.InnerException = e;
                    throw;
                }
                finally
                {
                    newContext.EndMessageLoop();
                }
            }, null);

            try
            {
                newContext.BeginMessageLoop();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(oldContext);
            }
            return ret;
        }

        /// <summary>
        /// Runs posted callbacks one at a time on the thread that calls BeginMessageLoop;
        /// synchronous Send is refused.
        /// </summary>
        private class ExclusiveSynchronizationContext : SynchronizationContext
        {
            private bool done;
            public Exception InnerException { get; set; }
            readonly AutoResetEvent workItemsWaiting = new AutoResetEvent(false);
            readonly System.Collections.Generic.Queue<Tuple<SendOrPostCallback, Object>> items =
                new System.Collections.Generic.Queue<Tuple<SendOrPostCallback, Object>>();

            public override void Send(SendOrPostCallback d, Object state)
            {
                throw new NotSupportedException(Resources.RES_Exception_SendingToCurrentThreadNotSupported);
            }

            public override void Post(SendOrPostCallback d, Object state)
            {
                lock (items)
                {
                    items.Enqueue(Tuple.Create(d, state));
                }
                workItemsWaiting.Set();
            }

            public void EndMessageLoop()
            {
                // Stopping is itself a posted callback, so callbacks queued before it still run
                // first.
                Post(_ => done = true, null);
            }

            public void BeginMessageLoop()
            {
                while (!done)
                {
                    Tuple<SendOrPostCallback, Object> task = null;
                    lock (items)
                    {
                        if (items.Count > 0)
                        {
                            task = items.Dequeue();
                        }
                    }
                    if (task != null)
                    {
                        // After each callback, a recorded delegate failure stops the loop with an
                        // AggregateException that wraps it.
                        task.Item1(task.Item2);
                        if (InnerException != null) // the method threw an exeption
                        {
                            throw new AggregateException(Resources.RES_Exception_RunMethodRaisedException, InnerException);
                        }
                    }
                    else
                    {
                        // With the queue empty, the loop waits until Post signals the event.
                        workItemsWaiting.WaitOne();
                    }
                }
            }

            /// <summary>
            /// Returns the same instance, so every captured copy feeds the same queue.
            /// </summary>
            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
