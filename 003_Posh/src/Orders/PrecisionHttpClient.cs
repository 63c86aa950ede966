/*
 * Sends order and wholesale requests as JSON to endpoints under AppSettings.Default.PrecisionUrl
 * over one shared HttpClient, and turns the JSON replies into EntityValues arrays or typed result
 * objects. Most order loaders build an OrderRequestDto from a dealer vehicle and pass it to
 * LoadOrdersFromBelvoVex. That method checks the offline flag, posts the request, maps failures to
 * exceptions, deserializes through the injected key finder and applies the active specialty
 * filter; the caller then stamps ApiSource on each result. Every call reads global AppSettings
 * state, and several methods return an empty array without sending anything while the network is
 * flagged offline. A failed response whose body holds JSON becomes an APIProblemException; some
 * methods throw other exception types when the body is empty.
 */
using System.Diagnostics;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Posh.Core;
using Posh.Data;
using Posh.Shared;
using Serilog;

namespace Posh.Orders
{
    /// <summary>
    /// Every method builds its URL by appending a relative path straight onto PrecisionUrl, so that
    /// setting must end with a separator.
    /// </summary>
    public class PrecisionHttpClient
    {
        /// <summary>
        /// The headers added in the constructor go onto this instance's DefaultRequestHeaders, so
        /// they apply to every request sent through it, including requests from other code that
        /// shares the same HttpClient.
        /// </summary>
        protected HttpClient client;
        /// <summary>
        /// Virtual, so a subclass can swap in its own logger.
        /// </summary>
        protected virtual ILogger log { get; set; }

        /// <summary>
        /// Handed to ApiToEntityJsonConverter.Deserialize each time a reply is converted into
        /// EntityValues.
        /// </summary>
        private readonly IEntryKeyFinder _keyFinder;

        public PrecisionHttpClient(HttpClient client, IEntryKeyFinder keyFinder)
        {
            log = Logging.ForContext("PrecisionHttpClient");
            _keyFinder = keyFinder;
            this.client = client;
            // Add appends values rather than replacing them, so building this class twice around
            // one HttpClient adds each header twice.
            client.DefaultRequestHeaders.Add("cache-control", "no-cache");
            client.DefaultRequestHeaders.Add("accept", "application/json");
            client.DefaultRequestHeaders.Add("accept-language", "en-US,en;q=0.8");
            client.DefaultRequestHeaders.Add("accept-encoding", "gzip, deflate, br");
        }

        /// <summary>
        /// Posts to the same analyst endpoint as LoadAnalystOrders, but DaysBack comes from
        /// settings rather than the message, and ApiSource is left as the converter set it.
        /// </summary>
        public async Task<EntityValues[]> LoadRecentAnalystOrders(RequestHttpOrdersMessage message, CancellationToken cancellationToken = default)
        {
            var req = new OrderRequestDto
            {
                DealerCode = message.Vehicle.DealerCode,
                DealerID = message.Vehicle.DealerID,
                VehicleName = message.Vehicle.VehicleName,
                VehicleKey = message.Vehicle.VehicleKey,
                RapidReplenishment = false,
                Scopes = message.Scope,
                DaysBack = AppSettings.Default.Orders_DaysBack!
            };

            var url = AppSettings.Default.PrecisionUrl + "orders/posh/analyst";
            var orders = await LoadOrdersFromBelvoVex(url, req, cancellationToken);
            return orders;
        }
        
        /// <summary>
        /// Same request as LoadRecentAnalystOrders except that DaysBack comes from the message, and
        /// each returned order is tagged as an analyst order.
        /// </summary>
        public async Task<EntityValues[]> LoadAnalystOrders(RequestHttpOrdersMessage message, CancellationToken cancellationToken = default)
        {
            var req = new OrderRequestDto
            {
                DealerCode = message.Vehicle.DealerCode,
                DealerID = message.Vehicle.DealerID,
                VehicleName = message.Vehicle.VehicleName,
                VehicleKey = message.Vehicle.VehicleKey,
                DaysBack = message.DaysBack,
                Scopes = message.Scope
            };

            var url = AppSettings.Default.PrecisionUrl + "orders/posh/analyst";
            var orders = await LoadOrdersFromBelvoVex(url, req, cancellationToken);
            orders.ForEach(x => x.ApiSource = OrderSources.AnalystOrders);
            return orders;
        }
        
        /// <summary>
        /// DaysBack is not set, so the request carries the DTO default of -1.
        /// </summary>
        public async Task<EntityValues[]> LoadEvOrders(RequestHttpOrdersMessage message, CancellationToken cancellationToken = default)
        {
            var req = new OrderRequestDto
            {
                DealerCode = message.Vehicle.DealerCode,
                DealerID = message.Vehicle.DealerID,
                VehicleName = message.Vehicle.VehicleName,
                VehicleKey = message.Vehicle.VehicleKey,
                Scopes = message.Scope
            };

            var url = AppSettings.Default.PrecisionUrl + "orders/posh/ev";
            var orders = await LoadOrdersFromBelvoVex(url, req, cancellationToken);
            orders.ForEach(x => x.ApiSource = OrderSources.EV);
            return orders;
        }
        
        /// <summary>
        /// Sends no dealer or vehicle fields, so DealerID goes out as 0 and the strings as null;
        /// only the scope, DaysBack and CreatedBy narrow the query.
        /// </summary>
        public async Task<EntityValues[]> LoadAllAnalystOrders(string user, int daysBack, CancellationToken cancellationToken = default)
        {
            var req = new OrderRequestDto
            {
                Scopes = OrderScopes.Unscheduled,
                DaysBack = daysBack,
                CreatedBy = user
            };
            
            var url = AppSettings.Default.PrecisionUrl + "orders/posh/analyst";
            var orders = await LoadOrdersFromBelvoVex(url, req, cancellationToken);
            orders.ForEach(x => x.ApiSource = OrderSources.AnalystOrders);
            return orders;
        }
        
        /// <summary>
        /// IsOTD picks the filter query value: a true vehicle posts to
        /// "orders/posh/wbdo?filter=RECOMMENDED", a false one to "...?filter=ALL UNSCHEDULED".
        /// </summary>
        public async Task<EntityValues[]> LoadWboOrders(IDealerVehicle v, OrderScopes scope, int daysBack, CancellationToken cancellationToken = default)
        {
            var req = new OrderRequestDto
            {
                DealerCode = v.DealerCode,
                DealerID = v.DealerID,
                VehicleName = v.VehicleName,
                VehicleKey = v.VehicleKey,
                Scopes = scope,
                DaysBack = daysBack
            };

            var filter = v.IsOTD ? "RECOMMENDED" : "ALL UNSCHEDULED";
            var url = AppSettings.Default.PrecisionUrl + "orders/posh/wbdo?filter=" + filter;
            var orders = await LoadOrdersFromBelvoVex(url, req, cancellationToken);
            return orders.ToArray().ForEach(x => x.ApiSource = OrderSources.WbdoOrders).ToArray();
        }

        /// <summary>
        /// Loads Orders from BelvoVex.io, and applies local filters
        /// </summary>
        /// <param name="url">The http request</param>
        /// <param name="dto">The parameter to attach this request to</param>
        /// <param name="cancellationToken">To stop this work</param>
        /// <exception cref="APIProblemException"></exception>
        /// <exception cref="Exception"></exception>
        private async Task<EntityValues[]> LoadOrdersFromBelvoVex(string url, OrderRequestDto dto, CancellationToken cancellationToken = default)
        {
            // Started before the offline check, but its time is only logged on the success path.
            var stopwatch = Stopwatch.StartNew();
            // While offline the method returns an empty array rather than throwing, so callers'
            // ForEach stamping simply runs over nothing.
            if (AppSettings.State.NetworkState.IsNetworkOffline)
            {
                log.Warning("Network is offline, skipping request to BelvoVex.io");
                return Array.Empty<EntityValues>();
            }
            
            // Anything thrown in this block other than APIProblemException is wrapped in a plain
            // Exception with the original as InnerException. That includes HttpRequestException,
            // JSON parse errors and the OperationCanceledException raised by cancellation.
            try
            {
                // Serialized with default Newtonsoft settings, so the JSON property names match
                // the DTO's C# property names.
                var jsonDto = JsonConvert.SerializeObject(dto);
                using var content = new StringContent(jsonDto, Encoding.UTF8, "application/json");
                log.Information("POST:{url} \r\nData: {json}", url, jsonDto);
                var response = await client.PostAsync(url, content, cancellationToken);
                log.Debug("BelvoVex.io response {r}", response.ReasonPhrase);

                // The body is read before the status check so that a failed call can still report
                // the server's problem details.
                var json = await response.Content.ReadAsStringAsync(cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    // An empty error body gets a locally built problem detail whose header names
                    // the requested scope, such as "Get Unscheduled orders failed", plus the URL
                    // and reason phrase.
                    if (String.IsNullOrEmpty(json))
                    {
                        var detail = new APIProblemDetails
                        {
                            Title = "BelvoVex.io"
                        };
                        detail.Header = $"Get {dto.Scopes} orders failed";
                        detail.Content.Add("", new List<string>{ "Url: " + url, "Reason: " + response.ReasonPhrase});
                        detail.AddMessage("You can try again, but if you have");
                        detail.AddGenericMessage();
                        throw new APIProblemException(detail, "Something could be wrong with BelvoVex.io");
                    }

                    // A non-empty error body is assumed to be problem-details JSON. If it fails to
                    // parse, the JSON exception is caught below and surfaces as the wrapped plain
                    // Exception instead.
                    throw new APIProblemException(JsonConvert.DeserializeObject<APIProblemDetails>(json), $"Get {dto.Scopes} orders failed");
                }
            
                var orders = ApiToEntityJsonConverter.Deserialize(json, this._keyFinder);
                // The specialty comes from the globally active dealer vehicle at the moment the
                // reply arrives, not from the DTO. It therefore also filters requests that carry
                // no vehicle, such as LoadAllAnalystOrders.
                var specialty = AppSettings.State.ActiveDealerVehicle.SelectedSpecialty;
                if (!specialty.IsDefault)
                {
                    orders = orders.Where(x => HasSpecialtyVehicleMatch(specialty, x)).ToArray();
                }
                stopwatch.Stop();
                log.Information("{cnt} orders returned in {time}/ms", orders.Length, stopwatch.Elapsed);
                return orders;
            }
            catch (Exception ex) when (ex is not APIProblemException)
            {
                throw new Exception("Something's wrong with BelvoVex.io", ex);
            }
        }

        /// <summary>
        /// Keeps an order whose value for the configured category is null or empty; otherwise keeps
        /// it only if CategoryCodes contains that value. With codes ["A","B"], orders valued "A" or
        /// "" stay and one valued "C" is dropped.
        /// </summary>
        private bool HasSpecialtyVehicleMatch(SpecialtyConfig config, EntityValues order)
        {
            var c = config.Category;
            var o = order.GetValue(c);
            if (o.IsNotNullOrEmpty())
                return config.CategoryCodes.Contains(o);
            return true;
        }

        /// <summary>
        /// The body is a bare JSON array of the given ids, not an OrderRequestDto.
        /// </summary>
        public async Task<AuditResult[]> GetAuditResults(string[] garlavexIds, CancellationToken cancellationToken = default)
        {
            if (AppSettings.State.NetworkState.IsNetworkOffline)
            {
                log.Warning("Network is offline, skipping request to BelvoVex.io");
                return Array.Empty<AuditResult>();
            }
            
            var url = AppSettings.Default.PrecisionUrl + "orders/posh/audit";
            log.Information("POST:{url} [{ids}]", url, garlavexIds);
            
            var stopwatch = Stopwatch.StartNew();
            var jsonDto = JsonConvert.SerializeObject(garlavexIds);
            using var content = new StringContent(jsonDto, Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content, cancellationToken);
            var json = await response.Content.ReadAsStringAsync(cancellationToken);
            log.Verbose("Response: {json}", json);

            // Unlike the order loaders, any failure body is parsed as problem details without an
            // empty-body branch, and exceptions here are not wrapped.
            if (!response.IsSuccessStatusCode)
                throw new APIProblemException(JsonConvert.DeserializeObject<APIProblemDetails>(json), "Failed to get audit results");
            
            // The time is taken before deserializing, so it covers only the network round trip.
            stopwatch.Stop();
            var results = JsonConvert.DeserializeObject<AuditResult[]>(json)!;
            foreach (var result in results)
            {
                // Each status is rewritten by API.Convert before counting, so both the log and the
                // caller see the converted values.
                result.AuditStatus = API.Convert(result.AuditStatus);
            }
            // Builds a per-status tally for the log; statuses [X, X, Y] produce ["X=2", "Y=1"].
            var counts = results.Select(x => x.AuditStatus)
                .GroupBy(x => x)
                .Select(x => $"{x.Key}={x.Count()}")
                .ToArray();
            log.Information("Request took {time}\t{results}", stopwatch.Elapsed, counts);
            return results!;
        }

        /// <summary>
        /// Get the latest info on these orders
        /// </summary>
        /// <param name="orders">IGarlavexOrderRefId</param>
        /// <exception cref="APIProblemException"></exception>
        public async Task<EntityValues[]> RequestOrderRefresh(IGarlavexOrderRefId[] orders)
        {
            if (AppSettings.State.NetworkState.IsNetworkOffline)
            {
                log.Warning("Network is offline, skipping request to BelvoVex.io");
                return Array.Empty<EntityValues>();
            }
            
            // The request body is a JSON array of the orders' GarlavexOrderRefId values, in input
            // order.
            var garlavexIds = orders.Select(x => x.GarlavexOrderRefId).ToArray();
            var url = AppSettings.Default.PrecisionUrl + "orders/posh/analyst/refresh";
            log.Information("POST:{url} [{ids}]", url, garlavexIds);
            
            var stopwatch = Stopwatch.StartNew();
            var jsonDto = JsonConvert.SerializeObject(garlavexIds);
            using var content = new StringContent(jsonDto, Encoding.UTF8, "application/json");
            // The method takes no cancellation token, so this call and the body read below cannot
            // be cancelled by the caller.
            var response = await client.PostAsync(url, content);
            var json = await response.Content.ReadAsStringAsync();
            
            if (!response.IsSuccessStatusCode)
            {
                if (String.IsNullOrEmpty(json))
                {
                    // An empty error body yields a message such as "(404) Not Found for" followed
                    // by a line break and the request URI.
                    var message = $"({(int)response.StatusCode}) {response.ReasonPhrase} for \r\n {response.RequestMessage?.RequestUri?.ToString()}";
                    throw new ApplicationException(message);
                }
                
                throw new APIProblemException(JsonConvert.DeserializeObject<APIProblemDetails>(json), "Failed to refresh orders");
            }
            
            // Unlike LoadOrdersFromBelvoVex, no specialty filter is applied, so every refreshed
            // order is returned.
            var results = ApiToEntityJsonConverter.Deserialize(json, this._keyFinder);
            results.ForEach(x => x.ApiSource = OrderSources.AnalystOrders);
            
            stopwatch.Stop();
            log.Information("RequestOrderRefresh took {time}/ms", stopwatch.Elapsed);
            return results;
        }

        /// <summary>
        /// The caller supplies the already serialized request body, which is posted unchanged.
        /// </summary>
        public async Task<EntityValues[]> SaveOrders(string jsonRequest, CancellationToken cancellationToken = default)
        {
            // While offline, nothing is posted and an empty array is returned.
            if (AppSettings.State.NetworkState.IsNetworkOffline)
            {
                log.Warning("Network is offline, I saved the orders to the local drive");
                return Array.Empty<EntityValues>();
            }
            
            var stopwatch = Stopwatch.StartNew();
            var url = AppSettings.Default.PrecisionUrl + "orders/posh/analyst/save";
            using var content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content, cancellationToken);
            var jsonResponse = await response.Content.ReadAsStringAsync(cancellationToken);
            // Both request and response are logged at error level, and the response body is always
            // parsed as problem details.
            if (!response.IsSuccessStatusCode)
            {
                log.Error("Request: {json}", jsonRequest);
                log.Error("Response: {json}", jsonResponse);
                var error = JsonConvert.DeserializeObject<APIProblemDetails>(jsonResponse);
                throw new APIProblemException(error, "A message from BelvoVex.io");
            }
            log.Debug("{json}", jsonRequest);
            // The returned orders are the server's reply to the save, each tagged as an analyst
            // order.
            var orders = ApiToEntityJsonConverter.Deserialize(jsonResponse, this._keyFinder);
            orders.ForEach(x => x.ApiSource = OrderSources.AnalystOrders);
            log.Information("Request took {time}/ms", stopwatch.Elapsed);
            return orders;
        }
        
        /// <summary>
        /// Has no offline check. The sequence is enumerated by Any, Count and serialization, so a
        /// lazy source is evaluated up to three times.
        /// </summary>
        public async Task DeleteAnalystOrders(IEnumerable<string> garlavexIds, CancellationToken cancellationToken = default)
        {
            // An empty sequence sends no request and returns at once.
            if (garlavexIds.Any())
            {
                var stopwatch = Stopwatch.StartNew();
                log.Information("Deleting {cnt} Orders to BelvoVex.io", garlavexIds.Count());
            
                var jsonRequest = JsonConvert.SerializeObject(garlavexIds);
                var url = AppSettings.Default.PrecisionUrl + "orders/posh/analyst/delete";
                using var content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, content, cancellationToken);
                // On success the response body is read but not used; it only feeds the error log.
                var jsonResponse = await response.Content.ReadAsStringAsync(cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    log.Error("Failed to delete orders");
                    log.Error("Request: {json}", jsonRequest);
                    log.Error("Response: {json}", jsonResponse);
                    var error = JsonConvert.DeserializeObject<APIProblemDetails>(jsonResponse);
                    throw new APIProblemException(error, "Failed to delete orders");
                    
                }
                log.Debug("{json}", jsonRequest);
                log.Information("Request took {time}/ms", stopwatch.Elapsed);
            }
        }

        /// <summary>
        /// Uses GET with the dealer id in the query string instead of a JSON body.
        /// </summary>
        public async Task<LastOrderNumber[]> LoadOrderNumbers(int dealerId, CancellationToken cancellationToken = default)
        {
            if (AppSettings.State.NetworkState.IsNetworkOffline)
            {
                log.Warning("Network is offline, skipping request to BelvoVex.io");
                return Array.Empty<LastOrderNumber>();
            }
            
            var stopwatch = Stopwatch.StartNew();
            var url = $"{AppSettings.Default.PrecisionUrl}orders/posh/orderNumbers?dealerID={dealerId}";
            var response = await client.GetAsync(url, cancellationToken);
            var json = await response.Content.ReadAsStringAsync(cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                if (String.IsNullOrEmpty(json))
                {
                    var message = $"({(int)response.StatusCode}) {response.ReasonPhrase} for \r\n {response.RequestMessage?.RequestUri?.ToString()}";
                    throw new ApplicationException(message);
                }
                throw new APIProblemException(JsonConvert.DeserializeObject<APIProblemDetails>(json), "Get order numbers failed");
            }

            // IncrementOrderNumber is called on every deserialized entry before the array is
            // returned.
            var result = JsonConvert.DeserializeObject<LastOrderNumber[]>(json)!
                .ForEach(x => x.IncrementOrderNumber())
                .ToArray();
            
            stopwatch.Stop();
            log.Information("{url} took {time}", url, stopwatch.Elapsed);
            return result;
        }

        /// <summary>
        /// The request body shared by the order loaders; fields a loader does not set go out as
        /// their defaults.
        /// </summary>
        public class OrderRequestDto
        {
            public OrderScopes Scopes { get; set; }
            public string? DealerCode { get; set; }
            public int DealerID { get; set; }
            public string? VehicleName { get; set; }
            public string? VehicleKey { get; set; }
            public bool RapidReplenishment { get; set; }
            public string? CreatedBy { get; set; }
            /// <summary>
            /// Defaults to -1, which is what LoadEvOrders and LoadOtdExtraIncomingOrders send
            /// because they never set it.
            /// </summary>
            public int DaysBack { get; set; } = -1;
        }
        
        /// <summary>
        /// Has no offline check. Dealer code and vehicle name are interpolated into the query
        /// string as they stand.
        /// </summary>
        public async Task<WholesaleVehicleDetails> LoadWholesaleDetailsAsync(IDealerVehicle vehicle, CancellationToken cancellationToken = default)
        {
            var stopwatch = Stopwatch.StartNew();
            var url = $"{AppSettings.Default.PrecisionUrl}wholesale/posh?d={vehicle.DealerCode}&v={vehicle.VehicleName}";
            try
            {
                var response = await client.GetAsync(url, cancellationToken);
                log.Verbose("{url}", url);
                // This read is not given the cancellation token, so only the GET itself can be
                // cancelled.
                var json = await response.Content.ReadAsStringAsync();
                log.Information("GET:{url} \r\nData: {json}", url, json);

                if (!response.IsSuccessStatusCode)
                {
                    if (String.IsNullOrEmpty(json))
                    {
                        var message = $"({(int)response.StatusCode}) {response.ReasonPhrase} for \r\n {response.RequestMessage?.RequestUri?.ToString()}";
                        throw new ApplicationException(message);
                    }

                    throw new APIProblemException(JsonConvert.DeserializeObject<APIProblemDetails>(json), "Get wholesale details failed");
                }
                
                var data = JsonConvert.DeserializeObject<WholesaleVehicleDetails>(json);
                
                stopwatch.Stop();
                log.Information("{url} returned in {time}/ms", url, stopwatch.Elapsed);
                return data;
            }
            catch (Exception ex) when (ex is not APIProblemException)
            {
                throw new Exception("Something's wrong with BelvoVex.io", ex);
            }
        }
        
        /// <summary>
        /// Each commitment is reduced to a SaveWholesaleCommitmentDto. The dealer, vehicle and the
        /// user name from settings travel in the query string.
        /// </summary>
        public async Task SaveWholesaleCommitments(WholesaleOtdCommitment[] commitments, IDealerVehicle vehicle, CancellationToken cancellationToken = default)
        {
            var stopwatch = Stopwatch.StartNew();
            var request = commitments.Select(x => new SaveWholesaleCommitmentDto(x)).ToArray();
            var url = $"{AppSettings.Default.PrecisionUrl}wholesale/posh?d={vehicle.DealerCode}&v={vehicle.VehicleName}&u={AppSettings.Default.UsersName}";
            log.Information("Saving Commitments to BelvoVex.io {url}", url);
            var jsonRequest = JsonConvert.SerializeObject(request);
            using var content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content, cancellationToken);
            // The response body is read only when the call fails, for logging and problem details.
            if (!response.IsSuccessStatusCode)
            {
                var jsonResponse = await response.Content.ReadAsStringAsync(cancellationToken);
                log.Error("Failed to save orders");
                log.Error("Request: {json}", jsonRequest);
                log.Error("Response: {json}", jsonResponse);
                var error = JsonConvert.DeserializeObject<APIProblemDetails>(jsonResponse);
                throw new APIProblemException(error, "Failed to save orders");
            }
            log.Information("Request took {time}/ms", stopwatch.Elapsed);
        }
        
        /// <summary>
        /// Sends a GET to the wbdo variant of the wholesale endpoint and returns the commitments
        /// exactly as the server sends them.
        /// </summary>
        public async Task<WholesaleOtdCommitment[]> RefreshWholesaleCommitmentsFromWbdo(IDealerVehicle vehicle, CancellationToken cancellationToken = default)
        {
            var stopwatch = Stopwatch.StartNew();
            var url = $"{AppSettings.Default.PrecisionUrl}wholesale/posh/wbdo?d={vehicle.DealerCode}&v={vehicle.VehicleName}&u={AppSettings.Default.UsersName}";
            log.Information("Loading Commitments from Wbdo {url}", url);
            var response = await client.GetAsync(url, cancellationToken);
            var jsonResponse = await response.Content.ReadAsStringAsync(cancellationToken);
            // Any failure body is parsed as problem details, and exceptions here are not wrapped.
            if (!response.IsSuccessStatusCode)
            {
                log.Error("Failed to refresh commitments");
                log.Error("Response: {json}", jsonResponse);
                var error = JsonConvert.DeserializeObject<APIProblemDetails>(jsonResponse);
                throw new APIProblemException(error, "Failed to refresh commitments");
            }
            var data = JsonConvert.DeserializeObject<WholesaleOtdCommitment[]>(jsonResponse)!;
            log.Information("Request took {time}/ms", stopwatch.Elapsed);
            return data;
        }

        /// <summary>
        /// Carries only the fields the save endpoint receives; the property initializers are always
        /// overwritten by the constructor.
        /// </summary>
        public class SaveWholesaleCommitmentDto
        {
            public string Entity { get; set; } = String.Empty;
            public string EntityID { get; set; } = String.Empty;
            public int CommitmentCount { get; set; }
            public string RegAllocVlCode { get; set; } = String.Empty;
            public int DemandCount { get; set; } = 0;

            public SaveWholesaleCommitmentDto(WholesaleOtdCommitment c)
            {
                Entity = c.Entity;
                EntityID = c.EntityID;
                // The server's CommitmentCount is filled from the analyst's count, not from any
                // other count on the commitment.
                CommitmentCount = c.AnalystCommitmentCount;
                RegAllocVlCode = c.RegAllocVlCode;
                // A null DemandCount is sent as 0.
                DemandCount = c.DemandCount.GetValueOrDefault();
            }
        }
        
        
        /// <summary>
        /// Scopes is left at the enum's default value and DaysBack at -1, and ApiSource is not
        /// stamped. The replies still pass through the specialty filter in LoadOrdersFromBelvoVex.
        /// </summary>
        public async Task<EntityValues[]> LoadOtdExtraIncomingOrders(IDealerVehicle v, CancellationToken cancellationToken = default)
        {
            var req = new OrderRequestDto
            {
                DealerCode = v.DealerCode,
                DealerID = v.DealerID,
                VehicleName = v.VehicleName,
                VehicleKey = v.VehicleKey
            };

            var url = AppSettings.Default.PrecisionUrl + "wholesale/posh/extraIncoming";
            var orders = await LoadOrdersFromBelvoVex(url, req, cancellationToken);
            return orders.ToArray();
        }
    }
}
