/*
 * Keeps the session state for a client that signs in through a Connector, lists subscriptions and
 * companies, loads the queries available for a chosen subscription, and fetches query metadata and
 * paged row data. AuthenticateAsync rebuilds the connector and a fresh cancellation source, then
 * loads subscriptions. SetSelectedSubscriptionAsync must run before metadata or data calls,
 * because those read SelectedSubscription and its Version. The bound lists are filled with change
 * notifications switched off and reset once at the end. Query metadata is cached per query id
 * until the subscription changes, and ClearAuthentication cancels pending work and drops the
 * connector.
 */
using Newtonsoft.Json;
using GarroLix.Auth;
using GarroLix.Contracts;
using GarroLix.Databinding;
using GarroLix.Entities;
using GarroLix.Properties;
using GarroLix.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace GarroLix.Engines
{
    internal class Context
    {
        /// <summary>
        /// Built by CreateContext and set to null by ClearAuthentication, so AuthenticateAsync has
        /// to run again before any further remote call.
        /// </summary>
        private Connector Connector;
        public Subscription SelectedSubscription { get; private set; }
        public Company SelectedCompany { get; set; }
        public BindingList<Subscription> Subscriptions { get; } = new BindingList<Subscription>();
        public BindingList<Company> Companies { get; } = new BindingList<Company>();
        public QueryItemCollection QueryItems { get; } = new QueryItemCollection(new List<QueryItem>());
        /// <summary>
        /// Keyed by QueryItem.Id and filled by GetListInfoAsync; emptied whenever a subscription is
        /// selected, because the metadata belongs to that subscription.
        /// </summary>
        private readonly Dictionary<Guid, QueryInstance> QueryInstancesCache = new Dictionary<Guid, QueryInstance>();

        /// <summary>
        /// Replaced on every AuthenticateAsync and cancelled by ClearAuthentication; methods read
        /// its Token when they run, so a call in progress keeps the token it started with.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();
        public event EventHandler<EventArgs> OnLoggedIn;
        public event EventHandler<EventArgs> OnLoggedOut;
        public event EventHandler<EventArgs> OnSubscriptionsLoaded;

        public Context()
        {
            CreateContext();
        }

        /// <summary>
        /// The proxy domain is used only when a proxy user name is also set; without a user name
        /// the proxy has no credentials.
        /// </summary>
        private void CreateContext()
        {
            if (!Settings.Default.UseProxy)
            {
                Connector = new Connector(null);
            }
            else
            {
                var proxy = new WebProxy(Settings.Default.ProxyServer, Settings.Default.ProxyPort);

                if (!string.IsNullOrWhiteSpace(Settings.Default.ProxyUserName))
                {
                    if (!string.IsNullOrWhiteSpace(Settings.Default.ProxyDomain))
                    {
                        proxy.Credentials = new NetworkCredential(Settings.Default.ProxyUserName, Settings.Default.ProxyPassword, Settings.Default.ProxyDomain);
                    }
                    else
                    {
                        proxy.Credentials = new NetworkCredential(Settings.Default.ProxyUserName, Settings.Default.ProxyPassword);
                    }
                }

                Connector = new Connector(proxy);
            }
        }

        /// <summary>
        /// A null subscription only resets the state. Otherwise the method loads active companies,
        /// the subscription version and the available queries. If the reported API version fails
        /// the check, the whole session is logged out.
        /// </summary>
        public async Task SetSelectedSubscriptionAsync(Subscription subscription)
        {
            // Cleared before notifications are suspended, so bound controls see the list empty
            // right away.
            Companies.Clear();

            // The previous flag is saved so the finally block restores it instead of forcing
            // notifications on.
            var raiseBindingEvents = Companies.RaiseListChangedEvents;
            Companies.RaiseListChangedEvents = false;

            try
            {
                QueryItems?.Clear();
                QueryInstancesCache.Clear();
                SelectedCompany = null;

                SelectedSubscription = subscription;

                if (SelectedSubscription != null)
                {
                    var companyList = await Connector.GetAsync<ODataResponse<Company>>(
                                                        AppConfiguration.Environment.ProductPeopleBaseAddress.Trim('/'),
                                                        $"api/{subscription.SubscriptionKey}/corePatterns/companies/odata",
                                                        Helpers.BuildODataQuery("Id, IsActive, CompanyKey, Name, Country, CompanyTaxID", "", Array.Empty<string>()),
                                                        CancellationTokenSource.Token);

                    // Cleared again after the await, so the list holds only this response.
                    Companies.Clear();
                    companyList?.Items
                                .Where(r => r.IsActive)
                                .OrderBy(c => c.Descricao)
                                .ToList()
                                .ForEach(c => Companies.Add(c));
                    // The synthetic all-companies entry uses Guid.Empty and is added after
                    // sorting, so it always comes last.
                    Companies.Add(new Company
                    {
                        Id = Guid.Empty,
                        IsAllCompany = true,
                        Descricao = $"<{Resources.RES_All}>",
                        IsActive = true
                    });

                    // GetDataAsync later reads this Version to choose between the two data
                    // endpoints.
                    SelectedSubscription.Version = await Connector.GetSubscriptionVersionAsync(SelectedSubscription, CancellationTokenSource.Token);

                    await LoadAvailableListsAsync(CancellationTokenSource.Token);

                    if (!Helpers.CheckVersion(QueryItems.ApiVersion, true))
                    {
                        // ClearAuthentication also cancels the token and raises OnLoggedOut, and
                        // it sets the selected subscription to null.
                        ClearAuthentication();
                        SelectedSubscription = null;
                    }
                }
            }
            catch (Exception)
            {
                // On any failure the half-filled company list and the selection are dropped before
                // rethrowing; the finally block still restores notifications.
                Companies?.Clear();
                SelectedCompany = null;
                throw;
            }
            finally
            {
                Companies.RaiseListChangedEvents = raiseBindingEvents;
                if (raiseBindingEvents)
                {
                    // One reset replaces the suppressed per-item events, so bound views refresh a
                    // single time.
                    Companies.ResetBindings();
                }
            }
        }

        internal async Task<bool> AuthenticateAsync()
        {
            // The new source is created before the connector, so later calls use a token that
            // ClearAuthentication has not cancelled; the old source is replaced here, not
            // cancelled.
            CancellationTokenSource = new CancellationTokenSource();

            CreateContext();

            if (await Connector.AuthenticateAsync())
            {
                // Raised before subscriptions load, so handlers run while Subscriptions is still
                // empty.
                OnLoggedIn?.Invoke(this, EventArgs.Empty);

                await LoadSubscriptionsAsync(CancellationTokenSource.Token);

                return true;
            }

            return false;
        }

        internal void ClearAuthentication()
        {
            // Cancelling first makes awaited calls that hold this token stop before the lists and
            // the connector are cleared.
            CancellationTokenSource.Cancel();
            Subscriptions.Clear();
            QueryItems.Clear();
            Companies.Clear();

            SelectedCompany = null;
            SelectedSubscription = null;

            Connector.ClearAuthentication();
            Connector = null;

            OnLoggedOut?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// First fetches up to 100 app definitions that have the feature key, then pages through
        /// active subscriptions whose definition key is one of them. Returns the number of
        /// subscriptions loaded.
        /// </summary>
        public async Task<int> LoadSubscriptionsAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var raiseBindingEvents = Subscriptions.RaiseListChangedEvents;

            Subscriptions.RaiseListChangedEvents = false;
            Subscriptions.Clear();
            try
            {
                var pageSize = 100;
                // Starts at 1 so the first request always runs; each response then sets the real
                // page count.
                var pages = 1;

                var appDefResult = await Connector.GetAsync<ODataValueResponse<AppDefinition>>(
                    host: AppConfiguration.Environment.AppsBaseAddress,
                    path: "/api/v2/appdefinitions/odata",
                    query: Helpers.BuildODataQuery(
                        selectFields: "Key",
                        filterFields: $"features/any(f: f/key eq 'claim_xls_addin')",
                        otherFields: new string[]
                        {
                            $"$top={pageSize}"
                        }
                    ),
                    cancellationToken: cancellationToken
                );

                var items = new List<Subscription>();

                // With no matching app definitions no subscription request is made and the list
                // stays empty.
                if (appDefResult.Items.Count > 0)
                {
                    // Builds a quoted list for the OData "in" filter, e.g. keys A and B become
                    // 'A','B'.
                    var appDefFilter = string.Join(",", appDefResult.Items.Select(a => "'" + a.Key + "'"));

                    for (int page = 0; page < pages; page++)
                    {
                        var appVersionFilter = string.Empty;

                        // An optional version filter from settings narrows the query with an extra
                        // "and" clause.
                        if (!string.IsNullOrWhiteSpace(Settings.Default.AppVersionFilter))
                        {
                            appVersionFilter = $" and Version eq '{Settings.Default.AppVersionFilter}'";
                        }

                        var d = await Connector.GetAsync<ODataValueResponse<Subscription>>(
                            host: AppConfiguration.Environment.AppsBaseAddress,
                            path: "/api/v2/appinstances/odata",
                            query: Helpers.BuildODataQuery(
                                selectFields: $"Description, Key, OrganizationKey, WorkspaceKey, SharedKey, Group",
                                filterFields: $"Group in ('{AppConfiguration.Environment.PeopleGroup}') and State eq 'Active' and appDefinitionKey in ({appDefFilter})" + $"{appVersionFilter}",
                                otherFields: new string[]
                                {
                                    $"$top={pageSize}",
                                    $"$skip={pageSize * page}"
                                }
                            ),
                            cancellationToken: cancellationToken
                        );

                        items.AddRange(d.Items);

                        // Recomputed from the server's total. For example, SourceCount 250 with
                        // page size 100 gives ceil(2.5) = 3, so requests use skip 0, 100 and 200;
                        // a total of 0 ends the loop after the first request.
                        pages = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(d.SourceCount) / Convert.ToDecimal(pageSize)));
                    }

                    items
                        .OrderBy(i => i.Description)
                        .ToList()
                        .ForEach(i => Subscriptions.Add(i));
                }

                // Checks the context's own source, not the parameter; if it throws,
                // OnSubscriptionsLoaded is skipped but bindings are still restored.
                CancellationTokenSource.Token.ThrowIfCancellationRequested();
            }
            finally
            {
                Subscriptions.RaiseListChangedEvents = raiseBindingEvents;
                if (raiseBindingEvents)
                {
                    Subscriptions.ResetBindings();
                }
            }

            // The sender is the Subscriptions list, not this context.
            OnSubscriptionsLoaded?.Invoke(Subscriptions, new EventArgs());

            return Subscriptions.Count;
        }

        private async Task<int> LoadAvailableListsAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            QueryItems.Clear();
            // Set to the current constant first, then overwritten with the version the response
            // reports.
            QueryItems.ApiVersion = Constants.CurrentApiVersion;

            var data = await Connector.GetAvailableListsAsync(SelectedSubscription, cancellationToken);

            QueryItems.AddRange(data);
            QueryItems.ApiVersion = data.ApiVersion;

            return QueryItems.Count;
        }

        /// <summary>
        /// On a cache hit it returns a Clone of the cached instance. Otherwise it fetches the
        /// metadata, fills the names from the query item, resolves company filters and value lists,
        /// caches the result, and returns an object rebuilt from its XML.
        /// </summary>
        public async Task<QueryInstance> GetListInfoAsync(QueryItem queryItem)
        {
            if (QueryInstancesCache.TryGetValue(queryItem.Id, out QueryInstance queryInstance))
                return queryInstance.Clone();

            var result = await Connector.GetListInfoAsync(queryItem, SelectedSubscription, CancellationTokenSource.Token);

            result.ServiceName = queryItem.Service;
            result.QueryName = queryItem.Name;
            result.Name = queryItem.Description;
            result.ModuleName = queryItem.Module;
            result.QueryId = queryItem.Id;
            // Each fetch gets a new instance Id, while QueryId keeps the query item's id for later
            // lookups such as RefreshQueryDefinitionAsync.
            result.Id = Guid.NewGuid();
            result.Product = queryItem.Product;
            result.Description = queryItem.Description;

            foreach (var parameter in result.Parameters)
            {
                // A view parameter whose name starts with "Company", or one already typed as a
                // company filter, becomes a company filter with no value type.
                if ((!string.IsNullOrWhiteSpace(parameter.Name) && parameter.DataType == AttributeDataType.View &&
                    parameter.Name.StartsWith("Company")) || parameter.Type == ParameterType.CompanyFilter)
                {
                    parameter.Type = ParameterType.CompanyFilter;
                    parameter.ValueType = ParamValueType.None;
                }
                else if (parameter.DataType == AttributeDataType.ValueListItem)
                {
                    parameter.ListItems = await Connector.GetParamsListItemsAsync(queryItem, parameter, SelectedSubscription, CancellationTokenSource.Token);
                    parameter.ValueType = ParamValueType.Value;
                    // The default value is the first list item's value, or null when the list is
                    // empty.
                    parameter.Value = parameter.ListItems.FirstOrDefault()?.Value;
                }
            }

            // Cached only after all parameters are resolved, so a hit returns fully prepared
            // parameters.
            QueryInstancesCache.Add(queryItem.Id, result);

            return QueryInstance.FromXmlString(result.ToXml());
        }

        /// <summary>
        /// Serializes the parameter values as the request body, then pages rows into the given
        /// list, or into a new one built from the columns. Stops when a page comes back short or
        /// when MaxDataRowCount rows are reached, which sets Limited.
        /// </summary>
        public async Task<JsonDataSource> GetDataAsync(QueryInstance dataInfo, ParametersContent paramValues, JsonDataSource list = null)
        {
            var content = JsonConvert.SerializeObject(paramValues);
            var skip = 0;

            if (list == null)
                list = new JsonDataSource(dataInfo.Columns);

            var sortAttrs = dataInfo.Columns.Where(c => c.SortByIndex > 0);
            string sortAttributes = null;

            if (sortAttrs.Any())
            {
                // Columns sorted by SortByIndex form a URL-encoded $orderby. For example, B at
                // index 1 ascending and A at index 2 descending give
                // "&%24orderby=B%20asc%2CA%20desc"; columns with index 0 are not sorted.
                sortAttributes = string.Join("%2C", sortAttrs.OrderBy(c => c.SortByIndex).Select(s => $"{s.Name}%20{(s.SortBy == SortDirection.Desc ? "desc" : "asc")}"));

                if (!string.IsNullOrWhiteSpace(sortAttributes))
                    sortAttributes = $"&%24orderby={sortAttributes}";
            }

            // Framework major version 13 or higher uses the list endpoint with typed rows; older
            // versions use the querybuilder OData endpoint, whose rows arrive as a JSON string.
            if (SelectedSubscription.Version.ElevationFW.Major >= 13)
            {
                DataRecordV1 data = null;

                do
                {
                    data = await Connector.GetAppDataAsync<DataRecordV1>($"{dataInfo.ModuleName}/{dataInfo.ServiceName}/list?listname={dataInfo.QueryName}&%24skip={skip}&%24top={Constants.RowCountPerRequest}&%24count=false{sortAttributes}", SelectedSubscription, content, CancellationTokenSource.Token);

                    if (data.Count > 0)
                    {
                        list.AppendData(data.Result);

                        // skip advances by the rows actually returned, so the next request starts
                        // right after them.
                        skip += data.Count;

                        if (skip >= Constants.MaxDataRowCount)
                        {
                            list.Limited = true;
                            break;
                        }
                    }
                }
                while (data.Count == Constants.RowCountPerRequest);
            }
            else
            {
                DataRecord data = null;
                do
                {
                    data = await Connector.GetAppDataAsync<DataRecord>($"querybuilder/listmodels/odata/{dataInfo.ModuleName}/{dataInfo.ServiceName}?listname={dataInfo.QueryName}&%24skip={skip}&%24top={Constants.RowCountPerRequest}&%24count=false{sortAttributes}", SelectedSubscription, content, CancellationTokenSource.Token);

                    if (data.Count > 0)
                    {
                        // Data holds the rows as a JSON string, so they are deserialized before
                        // they are appended.
                        list.AppendData(JsonConvert.DeserializeObject<List<RowRecord>>(data.Data));

                        skip += data.Count;

                        if (skip >= Constants.MaxDataRowCount)
                        {
                            list.Limited = true;
                            break;
                        }
                    }
                }
                while (data.Count == Constants.RowCountPerRequest);
            }

            // When the query is set to show one row even if empty, a blank row is added so a
            // result with no data still has a row.
            if (list.Count == 0 && dataInfo.CustomProperties.FillOneRowWhenEmpty)
            {
                list.AddEmptyRow();
            }

            return list;
        }

        /// <summary>
        /// Updates the given instance in place to match the current definition. Saved parameter
        /// values, value types and formulas carry over by parameter name, vanished columns are
        /// removed, and new columns are added hidden.
        /// </summary>
        public async Task<QueryInstance> RefreshQueryDefinitionAsync(QueryInstance queryInstance)
        {
            // SingleOrDefault also throws if two available queries share the id.
            var queryDef = QueryItems.SingleOrDefault(q => q.Id == queryInstance.QueryId);

            if (queryDef == null)
                throw new Exception("Could not find the query definition on current available queries.");

            // Goes through the cache, so this may return a copy of metadata fetched earlier, not a
            // fresh server call.
            var newQueryDef = await GetListInfoAsync(queryDef);

            if (newQueryDef == null)
                throw new Exception("Could not find the query definition metadata.");

            foreach (var newParam in newQueryDef.Parameters)
            {
                var oldParam = queryInstance.Parameters.SingleOrDefault(p => p.Name == newParam.Name);

                if (oldParam != null)
                {
                    newParam.Value = oldParam.Value;
                    newParam.ValueType = oldParam.ValueType;
                    newParam.Formula = oldParam.Formula;
                }
            }

            // Parameters that no longer exist in the new definition are dropped together with
            // their saved values.
            queryInstance.Parameters = newQueryDef.Parameters;

            // Remove Columns that don't exist anymore on this query def
            queryInstance.Columns
                .Where(c => !newQueryDef.Columns.Any(nc => nc.Name == c.Name))
                .ToList()
                .ForEach(c => queryInstance.Columns.Remove(c));

            //Add columns that exist on new Definition but not on query instance.
            foreach (var newColumn in newQueryDef.Columns)
            {
                if (!queryInstance.Columns.Any(c => c.Name == newColumn.Name))
                {
                    // New columns are added at the end and start hidden, so the visible columns of
                    // the saved instance stay as they were.
                    newColumn.IsVisible = false;
                    queryInstance.Columns.Add(newColumn);
                }
            }

            return queryInstance;
        }
    }
}
